/*
 * Draws through SpriteBatch while shrinking and shifting everything into a centred area of the
 * viewport. ScreenDimensions scales every position, size and scale factor, TitleSafeOffset centres
 * the shrunk area, and ScreenPositionAdjust adds a further offset. The two settable values live in
 * a content object that is written to and read from XML. The offset is recomputed whenever the
 * scale changes, and black strips can be drawn over the margins left around the area.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using DrunkLib.Interfaces;
using DrunkLib.Util;

namespace DrunkLib.Core
{
    [Serializable]
    public class DrunkSpriteBatch : SpriteBatch, DrunkXMLSerializable<DrunkSpriteBatch>
    {
        /// <summary>
        /// Only its Width and Height are read, to compute the centring offset.
        /// </summary>
        private Rectangle viewportRect;
        private Texture2D blackHorizontalStrip;
        private Texture2D blackVerticalStrip;
        /// <summary>
        /// Holds the settings that are saved: the scale and the extra position adjustment. The
        /// public properties read and write through it.
        /// </summary>
        private content_DrunkSpriteBatch content;
        
        /// <summary>
        /// Margin in pixels on the left and top left by the scale. It is derived from
        /// content.ScreenDimensions and viewportRect and is never set from outside.
        /// </summary>
        private Vector2 _TitleSafeOffset = new Vector2();

        public DrunkSpriteBatch(GraphicsDevice GraphicsDevice, Rectangle viewportRect)
            : base(GraphicsDevice)
        {
            content = new content_DrunkSpriteBatch();
            /* Set default variables */
            this.viewportRect = viewportRect;
            content.ScreenDimensions = 1f;
            blackHorizontalStrip = null;
            SetTitleSafeOffset(Vector2.Zero);
            // Written straight into content, so the property's clamp and offset update are skipped
            // here; the next line computes the offset for this value.
            content.ScreenDimensions = 0.9f;
            // For a 1280 by 720 viewport the spare fraction is (1 - 0.9) / 2 = 0.05, giving an
            // offset of (64, 36).
            AdjustTitleSafeOffset();
        }

        #region Properties

        public Vector2 TitleSafeOffset
        {
            get { return _TitleSafeOffset; }
        }

        private void SetTitleSafeOffset(Vector2 newValue)
        {
            _TitleSafeOffset = newValue;
        }

        public Vector2 ScreenPositionAdjust
        {
            get { return content.ScreenPositionAdjust; }
            set { content.ScreenPositionAdjust = value; }
        }

        public float ScreenDimensions
        {
            get { return content.ScreenDimensions; }
            // Values are clamped to 0.85 through 1, so 0.5 becomes 0.85. The offset is recomputed
            // at once, so positions drawn afterwards are centred for the new scale.
            set { content.ScreenDimensions = MathHelper.Clamp(value, 0.85f, 1f); AdjustTitleSafeOffset(); }
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Scales a point about the top-left corner, then shifts it by the extra adjustment and the
        /// centring offset. With scale 0.9, no adjustment and offset 64, x = 100 becomes 90 + 64 =
        /// 154. Convert.ToInt16 rounds to the nearest whole number, with halves going to even, and
        /// throws OverflowException outside the Int16 range.
        /// </summary>
        private Vector2 AdjustPosition(Vector2 position)
        {
            position.X = Convert.ToInt16(position.X * content.ScreenDimensions + content.ScreenPositionAdjust.X + TitleSafeOffset.X);
            position.Y = Convert.ToInt16(position.Y * content.ScreenDimensions + content.ScreenPositionAdjust.Y + TitleSafeOffset.Y);
            return position;
        }

        /// <summary>
        /// Same mapping as for a point, but width and height are scaled too, so a rectangle 200
        /// wide at scale 0.9 is drawn 180 wide.
        /// </summary>
        private Rectangle AdjustPosition(Rectangle rect)
        {
            rect.X = Convert.ToInt16(rect.X * content.ScreenDimensions + content.ScreenPositionAdjust.X + TitleSafeOffset.X);
            rect.Y = Convert.ToInt16(rect.Y * content.ScreenDimensions + content.ScreenPositionAdjust.Y + TitleSafeOffset.Y);
            rect.Width = Convert.ToInt16(content.ScreenDimensions * rect.Width);
            rect.Height = Convert.ToInt16(content.ScreenDimensions * rect.Height);
            return rect;
        }

        private void AdjustTitleSafeOffset()
        {
            // Half the unused fraction of the viewport, so the shrunk area sits in the middle with
            // equal margins on opposite sides.
            float dimensionSpare = (1f - content.ScreenDimensions) / 2f;
            SetTitleSafeOffset(new Vector2(Convert.ToInt16((dimensionSpare * viewportRect.Width)), Convert.ToInt16(dimensionSpare * viewportRect.Height)));
        }

        /// <summary>
        /// The parameter hides the content field, so inside this method content means the
        /// ContentManager and not the settings object.
        /// </summary>
        public void LoadContent(ref ContentManager content)
        {
            blackHorizontalStrip = content.Load<Texture2D>("Tilesets/black_horizontalStrip");
            blackVerticalStrip = content.Load<Texture2D>("Tilesets/black_verticalStrip");
        }

        public void UnloadContent()
        {
            // The strips belong to the ContentManager, which disposes them and hands them out
            // again on the next LoadContent, so they are only let go here.
            blackHorizontalStrip = null;
            blackVerticalStrip = null;
        }

        public void DrawHorizontalsStrips()
        {
            // At full scale there is no margin to cover. The test is exact, so any other value,
            // even one very close to 1, still draws the strips.
            if (ScreenDimensions == 1f) { return; }

            // Mapping the origin gives the top-left corner of the drawn area, which is the extra
            // adjustment plus the centring offset.
            Vector2 safeOffset = AdjustPosition(Vector2.Zero);

            // Each pair is skipped until LoadContent has run, and again after UnloadContent. The
            // strips go through base.Draw, so their positions are not scaled or shifted a second
            // time.
            if (blackHorizontalStrip != null)
            {
                // One strip is placed 60 pixels above the top edge of the area and the other at
                // its bottom edge. The bottom edge uses the device's current viewport height, not
                // viewportRect.
                base.Draw(blackHorizontalStrip, new Vector2(0, safeOffset.Y - 60), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                base.Draw(blackHorizontalStrip, new Vector2(0, safeOffset.Y + DrunkGame.Instance.GraphicsDevice.Viewport.Height * ScreenDimensions), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }

            if (blackVerticalStrip != null)
            {
                // The sides work the same way: one strip 100 pixels left of the area and one at
                // its right edge, taken from the current viewport width.
                base.Draw(blackVerticalStrip, new Vector2(safeOffset.X - 100, 0), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                base.Draw(blackVerticalStrip, new Vector2(safeOffset.X + DrunkGame.Instance.GraphicsDevice.Viewport.Width * ScreenDimensions, 0), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
        }

        #endregion

        #region PersonalDraw

        /// <summary>
        /// These methods hide the SpriteBatch overloads with the same signature instead of
        /// overriding them. A call made through a SpriteBatch-typed reference therefore draws with
        /// no adjustment.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            base.Draw(texture, AdjustPosition(destinationRectangle), color);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            // The (short) cast truncates toward zero, so (10.7, 5) becomes (10, 5) before the
            // rectangle path scales position and size together.
            Rectangle destinationRectangle = new Rectangle((short)position.X, (short)position.Y,
                                           texture.Width,
                                           texture.Height);
            base.Draw(texture, AdjustPosition(destinationRectangle), color);
        }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            base.Draw(texture, AdjustPosition(destinationRectangle), sourceRectangle, color);
        }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            // The size comes from the source rectangle when one is given and from the whole
            // texture otherwise, so the drawn size matches the sampled area before scaling.
            Rectangle destinationRectangle = new Rectangle((short)position.X, (short)position.Y,
                                           sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width,
                                           sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height);
            base.Draw(texture, AdjustPosition(destinationRectangle), sourceRectangle, color);
        }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            base.Draw(texture, AdjustPosition(destinationRectangle), sourceRectangle, color, rotation, origin, effects, layerDepth);
        }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            // Multiplying the caller's scale keeps the sprite's size in step with the shrunk
            // positions, so scale 2 at 0.9 draws at 1.8. The origin is passed through unchanged.
            float dim_scale = ScreenDimensions * scale;
            base.Draw(texture, AdjustPosition(position), sourceRectangle, color, rotation, origin, dim_scale, effects, layerDepth);
        }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            Vector2 dim_scale = ScreenDimensions * scale;
            base.Draw(texture, AdjustPosition(position), sourceRectangle, color, rotation, origin, dim_scale, effects, layerDepth);
        }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            // Only the position is mapped. This base overload draws at scale 1, so the text keeps
            // its full size.
            base.DrawString(spriteFont, text, AdjustPosition(position), color);
        }
        public void DrawString(SpriteFont spriteFont, System.Text.StringBuilder text, Vector2 position, Color color)
        {
            base.DrawString(spriteFont, text, AdjustPosition(position), color);
        }
        public void DrawString(SpriteFont spriteFont, String text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects spriteEffect, float layerDepth)
        {
            float dim_scale = ScreenDimensions * scale;
            base.DrawString(spriteFont, text, AdjustPosition(position), color, rotation, origin, dim_scale, spriteEffect, layerDepth);
        }
        public void DrawString(SpriteFont spriteFont, String text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffect, float layerDepth)
        {
            Vector2 dim_scale = ScreenDimensions * scale;
            base.DrawString(spriteFont, text, AdjustPosition(position), color, rotation, origin, dim_scale, spriteEffect, layerDepth);
        }
        public void DrawString(SpriteFont spriteFont, System.Text.StringBuilder text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects spriteEffect, float layerDepth)
        {
            float dim_scale = ScreenDimensions * scale;
            base.DrawString(spriteFont, text, AdjustPosition(position), color, rotation, origin, dim_scale, spriteEffect, layerDepth);
        }
        public void DrawString(SpriteFont SpriteFont, System.Text.StringBuilder text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffect, float layerDepth)
        {
            Vector2 dim_scale = ScreenDimensions * scale;
            base.DrawString(SpriteFont, text, AdjustPosition(position), color, rotation, origin, dim_scale, spriteEffect, layerDepth);
        }
        #endregion

        #region serializer

        public void SerializeXML(string path)
        {
            // Only the scale and the extra adjustment are written. The offset is derived and is
            // not stored.
            BaseSerializator.SerializeXML(path, content);
        }

        public DrunkSpriteBatch DeserializeXML(string path)
        {
            content_DrunkSpriteBatch dsb_content = 
                (content_DrunkSpriteBatch)BaseSerializator.DeserializeXML(path, content.GetType());
            // The values go through the properties, so a stored scale outside 0.85 to 1 is clamped
            // and the offset is recomputed. This instance is changed and returned; no new one is
            // made.
            ScreenPositionAdjust = dsb_content.ScreenPositionAdjust;
            ScreenDimensions = dsb_content.ScreenDimensions;
            return this;
        }
        #endregion
    }
}
