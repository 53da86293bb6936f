/*
 * Writes and reads save files under persistentDataPath/Saves that pack a JSON save and a JPG
 * screenshot into one byte stream. The file holds a two-byte header length, a UTF-16 JSON header
 * giving the save JSON's byte length, the UTF-16 save JSON, and then the image bytes up to the end
 * of the file. Load walks this layout using the two lengths; the overload without a texture stops
 * after the JSON.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.IO;
using System.Linq;

namespace SavingSystem
{
    public class FileDataWithImage
    {
        [Serializable]
        public class Header
        {
            public int jsonByteSize;
        }

        public static void Save(string json, Texture2D screenshot, string saveSlotName, string fileExtension)
        {
            byte[] encodedJsonData = System.Text.Encoding.Unicode.GetBytes(json);
            // Quality 25 of 100 keeps the screenshot small.
            byte[] encodedScreenshotData = screenshot.EncodeToJPG(25);

            var header = new Header();
            header.jsonByteSize = encodedJsonData.Length;
            var headerString = JsonUtility.ToJson(header);
            var encodedHeaderData = System.Text.Encoding.Unicode.GetBytes(headerString);

            // The ushort cast limits the header to 65535 bytes, and BitConverter uses machine byte
            // order, which Load reads back the same way.
            var sizePrefex = BitConverter.GetBytes((ushort)encodedHeaderData.Length);


            var listOfData = new List<byte>();
            listOfData.AddRange(sizePrefex);
            listOfData.AddRange(encodedHeaderData);
            listOfData.AddRange(encodedJsonData);
            listOfData.AddRange(encodedScreenshotData);
            File.WriteAllBytes(Application.persistentDataPath + Path.AltDirectorySeparatorChar + "Saves" + Path.AltDirectorySeparatorChar + saveSlotName + fileExtension, listOfData.ToArray());
        }

        public static void Load(out SaveData saveData, out Texture2D screenshotTexture2D, string saveSlotName, string fileExtension)
        {
            var bytes = File.ReadAllBytes(Application.persistentDataPath + Path.AltDirectorySeparatorChar + "Saves" + Path.AltDirectorySeparatorChar + saveSlotName + fileExtension);
            var listOfBytes = new List<byte>(bytes);
            // Despite its name, this is the header's byte length, read from the two prefix bytes.
            var jsonSizePrefix = BitConverter.ToUInt16(new byte[] { bytes[0], bytes[1] }, 0);
            var headerGet = listOfBytes.GetRange(2, jsonSizePrefix);
            var headerString = System.Text.Encoding.Unicode.GetString(headerGet.ToArray());
            var header = JsonUtility.FromJson<Header>(headerString);

            var jsonGet = listOfBytes.GetRange(2 + jsonSizePrefix, header.jsonByteSize);
            var jsonString = System.Text.Encoding.Unicode.GetString(jsonGet.ToArray());
            saveData = JsonUtility.FromJson<SaveData>(jsonString);

            // For example, a 40-byte header and 1000-byte JSON give 2+40+1000 = 1042, so a
            // 5000-byte file leaves 3958 image bytes.
            var totalBytesUsed = 2 + jsonSizePrefix + header.jsonByteSize;
            var totalImageBytes = bytes.Length - totalBytesUsed;
            var imageGet = listOfBytes.GetRange(totalBytesUsed, totalImageBytes);
            // The 1x1 size is only a starting size, since LoadImage resizes the texture to the
            // decoded image.
            screenshotTexture2D = new Texture2D(1, 1, TextureFormat.RGB24, false);
            screenshotTexture2D.LoadImage(imageGet.ToArray());
        }

        public static void Load(out SaveData saveData, string saveSlotName, string fileExtension)
        {
            var bytes = File.ReadAllBytes(Application.persistentDataPath + Path.AltDirectorySeparatorChar + "Saves" + Path.AltDirectorySeparatorChar + saveSlotName + fileExtension);
            var listOfBytes = new List<byte>(bytes);
            var jsonSizePrefix = BitConverter.ToUInt16(new byte[] { bytes[0], bytes[1] }, 0);

            var headerGet = listOfBytes.GetRange(2, jsonSizePrefix);
            var headerString = System.Text.Encoding.Unicode.GetString(headerGet.ToArray());
            var header = JsonUtility.FromJson<Header>(headerString);

            var jsonGet = listOfBytes.GetRange(2 + jsonSizePrefix, header.jsonByteSize);
            var jsonString = System.Text.Encoding.Unicode.GetString(jsonGet.ToArray());
            saveData = JsonUtility.FromJson<SaveData>(jsonString);
        }
    }
}
