/*
 * Holds one shop item's data: asset file, inventory position, size, name, event name, cost and
 * availability. The constructor sets empty or zero defaults, and ReadContent then fills the fields
 * from a content pipeline binary stream; derived items can override ReadContent and UseItem.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrunkLib.Util;
using DrunkLib.Graphics2D;

namespace DrunkLib.Core
{
    /// <summary>
    /// Assets to load in the shop
    /// </summary>
    public class DrunkGameItem
    {
        #region Fields
        string mFileAsset;
        Point INVposition;
        short mSize;
        string mName;
        string mEvent;
        int mCost;
        bool mAvailable;
        #endregion

        /// <summary>
        /// With these defaults, an item that is never read is available, free, at Point.Zero and of
        /// size 0.
        /// </summary>
        public DrunkGameItem()
        {
            FileAsset = String.Empty;
            Name = String.Empty;
            EventName = String.Empty;
            Cost = 0;
            Available = true;
            Point = Point.Zero;
            Size = 0;
        }

        #region Properties
        public string FileAsset
        {
            get { return mFileAsset; }
            set { mFileAsset = value; }
        }

        public Point Point
        {
            get { return INVposition; }
            set { INVposition = value; }
        }

        public short Size
        {
            get { return mSize; }
            set { mSize = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string EventName
        {
            get { return mEvent; }
            set { mEvent = value; }
        }

        public int Cost
        {
            get { return mCost; }
            set { mCost = value; }
        }

        public bool Available
        {
            get { return mAvailable; }
            set { mAvailable = value; }
        }
        #endregion

        #region Reader
        /// <summary>
        /// Read the content from the binary file. Read name, event to be triggered, position, size, cost and if the
        /// user has already bought the item or not
        /// </summary>
        public virtual void ReadContent(ref ContentReader input)
        {
            // Reads in a fixed order that must match how the binary was written: two strings, a
            // Point, an Int16 size, an Int32 cost and a boolean. Reordering misreads every later
            // value. FileAsset is not read and keeps its current value.
            Name = input.ReadString();
            EventName = input.ReadString();
            Point = input.ReadObject<Point>();
            Size = input.ReadInt16();
            Cost = input.ReadInt32();
            Available = input.ReadBoolean();
        }
        #endregion
        #region Extra Methods
        /// <summary>
        /// Empty here; derived items override it to act when used.
        /// </summary>
        public virtual void UseItem()
        {}
        #endregion
    }
}
