/*
 * Checks small game components one at a time, each built in the test host and then called directly
 * or stepped a frame. The components are the quad mesh generator, two TextMeshPro input validators
 * and a set of one-job scene behaviours: QR texture, dropdown sample, online video, billboard and
 * follower facing, cursor switch, frame-rate limit, screenshot key and URL opener. Results are
 * read back through the engine classes, such as Cursor.Current, Application.OpenedURLs and the PNG
 * written under Root.
 */
using System.IO;
using System.Linq;
using Museum;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class ComponentTests : GameTest
    {
        [Fact]
        public void Quad_meshes_are_tiled_centred_and_named_by_their_settings()
        {
            MeshGenerator generator = null;
            Load(() => generator = Scenes.Add<MeshFilter>("Quad").With<MeshGenerator>());
            (generator.tiled, generator.tileWidth, generator.tileHeight, generator.sizeWidth) = (true, 3, 2, 2);

            // Three by two tiles at sizeWidth 2 give tiles 2 wide and 1 high (the name's aspect
            // 2x1). Six tiles of 4 vertices and 6 indices make 24 and 36, and centring the 6 by 2
            // span puts the corners at (-3, -1) and (3, 1).
            var mesh = generator.CreateQuadMesh();
            Assert.Equal((24, 36), (mesh.vertices.Length, mesh.triangles.Length));
            Assert.Equal(new Vector3(-3, -1, 0), mesh.vertices[0]);
            // Folding all vertices into their largest x and y gives the top-right corner.
            Assert.Equal(new Vector3(3, 1, 0), mesh.vertices.Aggregate((a, b) => new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), 0)));
            Assert.Equal("QuadMeshCenteredTiled:3x2_size:1_aspect:2x1", mesh.name);
            Assert.Same(mesh, generator.GetComponent<MeshFilter>().mesh);

            (generator.tiled, generator.centeredOnPivot, generator.sizeWidth) = (false, false, 1);
            // Untiled and uncentred at sizeWidth 1 gives a single 4-vertex quad whose first corner
            // is the pivot, and the generator itself resets both tile counts to 1.
            mesh = generator.CreateQuadMesh();
            Assert.Equal((4, 1, 1), (mesh.vertices.Length, generator.tileWidth, generator.tileHeight));
            Assert.Equal(Vector3.zero, mesh.vertices[0]);
            Assert.Equal("QuadMesh_size:1", mesh.name);
        }

        [Fact]
        public void Input_validators_take_digits_and_format_a_phone_number()
        {
            var digits = ScriptableObject.CreateInstance<TMP_DigitValidator>();
            string text = "";
            int pos = 0;
            // The letter is rejected without moving the caret, so only the two digits land and the
            // caret ends after them.
            foreach (var c in "5a5") digits.Validate(ref text, ref pos, c);
            Assert.Equal(("55", 2), (text, pos));

            var phone = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
            (text, pos) = ("", 0);
            // A rejected character comes back as char 0 and adds nothing to the text.
            Assert.Equal((char)0, phone.Validate(ref text, ref pos, 'x'));
            foreach (var c in "5551234567") Assert.Equal(c, phone.Validate(ref text, ref pos, c));
            // Each digit is echoed back while the text gains the brackets, space and dash, so the
            // caret ends at 14, the formatted length, rather than at the 10 digits typed.
            Assert.Equal(("(555) 123-4567", 14), (text, pos));
        }

        [Fact]
        public void Small_scene_components_do_their_one_job()
        {
            NFTQRCode qr = null;
            DropdownSample sample = null;
            OnlineVideoController video = null;
            Billboard billboard = null;
            Follower follower = null;
            CursorSwitch cursor = null;
            ScreenShot shot = null;
            URLOpener opener = null;
            Load(() =>
            {
                qr = Scenes.Add<SpriteRenderer>("QR").With<NFTQRCode>();
                sample = Scenes.Add<DropdownSample>("Sample");
                foreach (var field in new[] { "dropdownWithoutPlaceholder", "dropdownWithPlaceholder" }) Scenes.Set(sample, field, Scenes.Add<TMP_Dropdown>(field, sample));
                Scenes.Set(sample, "text", Scenes.Add<TextMeshProUGUI>("Text", sample));
                video = Scenes.Add<VideoPlayer>("Video").With<OnlineVideoController>();
                video.VideoUrl = "http://x/video.mp4";
                var eye = Scenes.Add<Camera>("Eye");
                eye.tag = "MainCamera";
                eye.transform.position = new Vector3(0, 0, -10);
                billboard = Scenes.Add<Billboard>("Billboard");
                follower = Scenes.Add<Follower>("Follower");
                follower.eyeTarget = Scenes.Add<Transform>("Target");
                follower.eyeTarget.position = new Vector3(10, 0, 0);
                cursor = Scenes.Add<CursorSwitch>("CursorZone");
                (cursor.cursorArrow, cursor.cursorHand) = (Scenes.Blank(), Scenes.Blank());
                Scenes.Add<LimitFPS>("LimitFPS");
                Scenes.Add<ScreenResolution>("ScreenResolution");
                shot = Scenes.Add<ScreenShot>("ScreenShot");
                shot.ImageBaseName = Path.Combine(Root, "shot");
                opener = Scenes.Add<URLOpener>("Opener");
                opener.URL = "http://x/page";
            });

            var code = (Texture2D)qr.GetComponent<SpriteRenderer>().sprite.texture;
            Assert.Equal((100, 100), (code.width, code.height));
            // Comparing the distinct pixels sorted by red (0 for green, 255 for white) checks that
            // the code uses exactly those two colours, whatever the pixel order.
            Assert.Equal(new[] { Color.green, Color.white }.Select(c => (Color32)c).OrderBy(c => c.r), code.GetPixels32().Distinct().OrderBy(c => c.r));

            // -1 means no selection on the dropdown with a placeholder and gives the error text;
            // once it is 2, the text joins both values, 0 from the untouched dropdown and then 2.
            Scenes.Get<TMP_Dropdown>(sample, "dropdownWithPlaceholder").value = -1;
            sample.OnButtonClick();
            Assert.Equal("Error: Please make a selection", Scenes.Get<TextMeshProUGUI>(sample, "text").text);
            Scenes.Get<TMP_Dropdown>(sample, "dropdownWithPlaceholder").value = 2;
            sample.OnButtonClick();
            Assert.Equal("Selected values:\n0 - 2", Scenes.Get<TextMeshProUGUI>(sample, "text").text);

            var player = video.GetComponent<VideoPlayer>();
            video.InitVideo();
            // Preparation finishes on the next frame, so isPrepared is checked only after
            // Host.Frame.
            Host.Frame();
            Assert.Equal(("http://x/video.mp4", VideoAudioOutputMode.Direct, true), (player.url, player.audioOutputMode, player.isPrepared));
            video.Play();
            Assert.True(player.isPlaying);
            video.Stop();
            Assert.False(player.isPlaying);

            Host.Frame();
            // The camera sits at z -10 in front of the billboard, so the billboard turns to face
            // -z; the follower's target lies on +x, so the follower faces +x.
            Assert.True(billboard.transform.forward == Vector3.back);
            Assert.True(follower.transform.forward == Vector3.right);

            Assert.Same(cursor.cursorArrow, Cursor.Current);
            cursor.OnMouseEnter();
            Assert.Same(cursor.cursorHand, Cursor.Current);
            cursor.OnMouseExit();
            Assert.Same(cursor.cursorArrow, Cursor.Current);
            Assert.Equal(60, Application.targetFrameRate);

            // A key pressed before a frame becomes a key-down in that frame, and the screenshot
            // script answers it by writing exactly one PNG named from ImageBaseName under Root.
            Host.Press(KeyCode.Home);
            Host.Frame();
            var file = Directory.GetFiles(Root, "shot*.png").Single();
            var image = new Texture2D(1, 1);
            Assert.True(image.LoadImage(File.ReadAllBytes(file)));
            Assert.Equal((Screen.width, Screen.height), (image.width, image.height));

            opener.OpenLink();
            Assert.Equal("http://x/page", Application.OpenedURLs.Last());
            NoScriptErrors();
        }
    }
}
