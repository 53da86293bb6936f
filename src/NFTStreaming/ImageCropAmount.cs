/*
 * Serializable crop settings: pixel margins per side for one format, grouped by collection name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NFTStreaming
{
    [Serializable]
    public class ImageCropAmount
    {
        public string format;
        public int left;
        public int right;
        public int top;
        public int bottom;

        /// <summary>
        /// True when any side is positive; zero or negative margins count as no crop.
        /// </summary>
        public bool CropValuesExists() {
            return left > 0 || right > 0 || top > 0 || bottom > 0;
        }
    }

    [Serializable]
    public class ImageCropAmountsByCollection {
        public string collectionName;
        public List<ImageCropAmount> FormatCropAmounts;
    }
}
