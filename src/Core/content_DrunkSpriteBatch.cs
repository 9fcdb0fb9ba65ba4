using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrunkLib.Interfaces;
using System.Xml.Serialization;
using DrunkLib.Util;

namespace DrunkLib.Core
{
    /// <summary>
    /// Content class of the DrunkSpriteBatch.
    /// </summary>
    public class content_DrunkSpriteBatch 
    {

        #region Content DrunkSpriteBatch members
        /// <summary>
        /// Dimensions of the screen.
        /// </summary>
        public float ScreenDimensions;

        
        /// <summary>
        /// Adjustment added to the screen element position.
        /// </summary>
        public Vector2 ScreenPositionAdjust;
        #endregion

    }
}
