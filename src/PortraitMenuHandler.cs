/*
 * Lets the user frame a cricketer's portrait and sends the result to the server. The source
 * texture is shown on an offscreen RawImage card. Zoom and offset from CricketEditImage set the
 * card's size and position, the rotate buttons turn the card, and the flip buttons rebuild the
 * texture's pixels. Accept renders the card through Camera into RenderTexture, reads back a
 * 256x256 PNG and sends it as a CricketerImageMessage; reset sends the same message with no data.
 * The changed flag records whether any edit happened since the last send, and every
 * CRICKETER_IMAGE message reloads the portrait from the session.
 */
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;

public class PortraitMenuHandler : CricketMenu
{
        public CricketEditImage CricketEditImage;
        public GameObject OffscreenCard;
        public Camera Camera;
        public RenderTexture RenderTexture;

        RawImage image;
        Texture2D sourceTexture;
        /// <summary>
        /// Set only by OnResetButton, to the texture shown before the reset. While it is non-null,
        /// OnCancelButton sends that texture back.
        /// </summary>
        Texture2D originalTexture;
        RectTransform cardTransform;
        bool changed;
        Cricketer cricketer;
        int textureWidth;
        int textureHeight;

        public override void OnStart()
        {
                cardTransform = OffscreenCard.GetComponent<RectTransform>();
                image = OffscreenCard.GetComponent<RawImage>();

                changed = false;
                LoadCricketer();
                AddNetworkListener(CricketMessage.CRICKETER_IMAGE, HandleCricketerImage);
        }

        void LoadCricketer()
        {
                Session session = GetSession();

                // Each load starts unrotated, with zoom 1 and no offset, so edits made to a
                // previous image do not carry over.
                cardTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

                cricketer = session.CurrentCricketer;
                sourceTexture = session.GetCricketerTexture(cricketer.Id, 0);
                CricketEditImage.SetZoom(1.0f);
                CricketEditImage.SetOffset(0, 0);

                textureWidth = sourceTexture.width;
                // The card is 3/2 as tall as the stored texture: a height of 256 gives 384.
                // Multiplying before dividing keeps integer precision, so 255 gives 382.
                textureHeight = ((sourceTexture.height * 3) / 2);

                UpdateTexture();
        }

        void HandleCricketerImage(byte type, object o)
        {
                // The message type and payload are ignored; any CRICKETER_IMAGE message reloads
                // the session's current cricketer.
                LoadCricketer();
        }

        public void OnOffsetChange()
        {
                changed = true;
                UpdateTexture();
        }

        private void PhotoPickCallback(string path)
        {
                Debug.Log("PhotoPickCallback(" + path + ")");

                // A gallery photo keeps its own aspect, so unlike LoadCricketer the height is not
                // scaled by 3/2. A cancelled pick (null path) or an image that fails to load
                // leaves the current texture as it is.
                Texture2D photo = path == null ? null : NativeGallery.LoadImageAtPath(path, -1, false, true);
                if (photo == null) return;
                sourceTexture = photo;
                cardTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                sourceTexture.name = "Photo";
                CricketEditImage.SetZoom(1.0f);
                CricketEditImage.SetOffset(0, 0);
                textureWidth = sourceTexture.width;
                textureHeight = sourceTexture.height;
                UpdateTexture();
                changed = true;
        }

        public void OnRotateCWButton()
        {
                Vector3 euler = cardTransform.localRotation.eulerAngles;

                // Rotation changes only the card transform, not the pixels. It appears in the
                // rendered capture but not in sourceTexture, and the flips leave the rotation as
                // it is.
                cardTransform.localRotation = Quaternion.Euler(new Vector3(euler.x, euler.y, euler.z - 90));
                changed = true;

        }

        public void OnRotateCCWButton()
        {
                Vector3 euler = cardTransform.localRotation.eulerAngles;

                cardTransform.localRotation = Quaternion.Euler(new Vector3(euler.x, euler.y, euler.z + 90));
                changed = true;
        }

        public void OnFlipHorizontalButton()
        {
                Color32[] oldPixels = sourceTexture.GetPixels32();

                int oldWidth = sourceTexture.width;
                int oldHeight = sourceTexture.height;

                int width = oldWidth;
                int height = oldHeight;

                Color32[] pixels = new Color32[width * height];

                for (int y = 0; y < oldHeight; y++)
                {
                        for (int x = 0; x < oldWidth; x++)
                        {
                                // Mirrors each row: with a width of 4, the pixel at x 0 lands at x
                                // 3 and the pixel at x 3 lands at x 0.
                                pixels[y * oldWidth + (oldWidth - x - 1)] = oldPixels[y * oldWidth + x];
                        }
                }

                Texture2D flippedTexture = new Texture2D(width, height);

                flippedTexture.SetPixels32(pixels);
                // Apply(true) uploads the pixels and regenerates mipmaps. The new texture replaces
                // sourceTexture, so later flips build on it.
                flippedTexture.Apply(true);

                sourceTexture = flippedTexture;

                changed = true;
                UpdateTexture();
        }

        public void OnFlipVerticalButton()
        {
                Color32[] oldPixels = sourceTexture.GetPixels32();

                int oldWidth = sourceTexture.width;
                int oldHeight = sourceTexture.height;

                int width = oldWidth;
                int height = oldHeight;

                Color32[] pixels = new Color32[width * height];

                for (int y = 0; y < oldHeight; y++)
                {
                        for (int x = 0; x < oldWidth; x++)
                        {
                                // Row y moves to row height - 1 - y; with a height of 3, rows 0
                                // and 2 swap and row 1 stays.
                                pixels[(oldHeight - y - 1) * oldWidth + x] = oldPixels[y * oldWidth + x];
                        }
                }

                Texture2D flippedTexture = new Texture2D(width, height);

                flippedTexture.SetPixels32(pixels);
                flippedTexture.Apply(true);

                sourceTexture = flippedTexture;

                changed = true;
                UpdateTexture();
        }

        public void OnResetButton()
        {
                // Remembers the texture now on screen so Cancel can restore it. changed is not
                // touched, so Accept after a reset sends nothing unless another edit follows.
                originalTexture = sourceTexture;

                CricketerImageMessage message = new CricketerImageMessage();

                message.cricketerId = cricketer.Id;
                message.imageType = 0;
                // Null data is what sets this message apart from the PNG upload in
                // GetRenderTexturePNG. A CRICKETER_IMAGE reply reloads the portrait through
                // HandleCricketerImage.
                message.data = null;

                SendMessage(message);
        }

        public void OnUsePhotoButton()
        {
                NativeGallery.GetImageFromGallery(PhotoPickCallback, "Select Image", "image/png");
        }

        public void UpdateTexture()
        {
                float zoom = CricketEditImage.GetZoom();
                Vector2 offset = CricketEditImage.GetOffset();

                // Card size is the texture size times zoom, and the card moves by half the offset.
                // A 256x384 card at zoom 1.5 becomes 384x576, and an offset of (40, -20) places it
                // at (20, -10).
                cardTransform.sizeDelta = new Vector2(textureWidth * zoom, textureHeight * zoom);
                cardTransform.localPosition = new Vector3(offset.x / 2.0f, offset.y / 2.0f, 0);

                image.texture = sourceTexture;
        }

        private void GetRenderTexturePNG()
        {
                RenderTexture previousActive = null;

                // The card is rendered before any read-back. ReadPixels copies from the active
                // render texture, which is why RenderTexture is made active next.
                Camera.Render();

                RenderTexture.active = RenderTexture;

                Texture2D renderedTexture = new Texture2D(RenderTexture.width, RenderTexture.height, TextureFormat.RGBA32, false);
                renderedTexture.ReadPixels(new Rect(0, 0, RenderTexture.width, RenderTexture.height), 0, 0);
                renderedTexture.Apply();

                // Copies the capture back with a vertical texture-coordinate scale of 1.5,
                // squeezing it by the same 3/2 factor LoadCricketer applies to the card height.
                // Blit leaves RenderTexture active, so the 256x256 read takes the bottom-left
                // corner of the result.
                Graphics.Blit(renderedTexture, RenderTexture, new Vector2(1.0f, 1.5f), new Vector2(0.0f, 0.0f));

                Texture2D resized = new Texture2D(256, 256, TextureFormat.RGBA32, false);
                resized.ReadPixels(new Rect(0, 0, 256, 256), 0, 0);
                resized.Apply();

                RenderTexture.active = previousActive;

                byte[] bytes = resized.EncodeToPNG();

                CricketerImageMessage message = new CricketerImageMessage();

                message.cricketerId = cricketer.Id;
                message.imageType = 0;
                message.data = bytes;

                SendMessage(message);

                Destroy(renderedTexture);
                Destroy(resized);
        }

        public void OnCancelButton()
        {
                // Runs only after a reset: it shows the remembered texture again and sends it as
                // the image before leaving.
                if (originalTexture != null)
                {
                        sourceTexture = originalTexture;

                        UpdateTexture();
                        GetRenderTexturePNG();
                }

                SwitchBack();
        }

        public void OnAcceptButton()
        {
                // An unedited portrait leaves without sending. After a send, changed is cleared so
                // a later accept does not send again.
                if (changed == true)
                {
                        GetRenderTexturePNG();
                        changed = false;
                }

                SwitchBack();
        }
}
