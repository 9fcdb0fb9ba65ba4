/*
 * Scrolls a list of credit lines loaded from content up the screen, then switches to the state
 * named in NextGameState. LoadContent loads the lines and their fonts once. On every call it also
 * centers each line at the start height, clears its flags and decides whether the crowd background
 * is shown. Update moves every unfinished line, stacks lines as they first become drawable,
 * retires lines that reach EndPos and counts the visible ones in DrawCounter. Draw depends on that
 * count and on retired lines forming a prefix of the list. Once the count is zero, the state
 * switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrunkLib.Core;
using DrunkLib.Graphics2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace DrunkLib.GameStates
{
    public class CreditsGameState : DrunkGameState
    {
        private List<DrunkCreditsItem> CreditsList;
        /// <summary>
        /// Lines start at Y 720 and are retired at Y -100 or above, so each travels 820 units,
        /// about 10.25 s at 80 per second, plus its stacking offset.
        /// </summary>
        private float StartPos;
        private float EndPos;

		private float AccSpeed;
        private Dictionary<string, SpriteFont> CreditsDictionary;

        /// <summary>
        /// Holds the lines counted as visible in the last Update. Draw draws this many from the
        /// first unpassed line, and a count of zero triggers the switch.
        /// </summary>
        private ushort DrawCounter;
		
		public string NextGameState;
		
		
		
        #region Initializing methods
		public CreditsGameState()
		{
			CreditsList = new List<DrunkCreditsItem>();
            StartPos = 720;
            EndPos = -100; 
            AccSpeed = -80;
            DrawCounter = 0;
		    StateType = GameStateType.Other;
		    HasPostSwitchEvent = false;
		    PostSwitchEventEnabled = false;
		    HasPreSwitchEvent = false;
            NextGameState = string.Empty;
            CreditsDictionary = new Dictionary<string, SpriteFont>();
		}
        #endregion

        #region Content Management
        public override void LoadContent(ref ContentManager content)
        {
            if (!IsLoaded)
            {
                // This runs only until the base marks the state loaded, so later calls before
                // UnloadContent reuse the list and fonts. Each distinct FontName is loaded once
                // from "Fonts/".
                CreditsList = content.Load<List<DrunkCreditsItem>>("RawData/Texts/CreditsText");

                foreach(var credit in CreditsList)
                {
                    if (!CreditsDictionary.ContainsKey(credit.FontName))
                    {
                        CreditsDictionary.Add(credit.FontName, content.Load<SpriteFont>("Fonts/"+credit.FontName));
                    }

                }
            }

            foreach (var credit in CreditsList)
            {
                SpriteFont font = CreditsDictionary[credit.FontName];
                // Integer half-width minus half the text width; a viewport 1280 wide and text 400
                // wide give x = 640 - 200 = 440. An empty line stays at the center.
                float xPos = DrunkGame.Instance.GraphicsDevice.Viewport.Width / 2;
                if (!string.IsNullOrEmpty(credit.Text))
                {
                    xPos -= font.MeasureString(credit.Text).X / 2;
                }
                credit.Position = new Vector2(xPos, StartPos);
                credit.IsDrawEnabled = false;
                credit.Passed = false;
            }

            bool HasMiniGameProgress = false;
            // The crowd shows if any entry in locked other than the five excluded keys has the
            // value false.
            foreach (KeyValuePair<string, bool> item in DrunkGame.Instance.GenericProgress.locked)
            {
                if (item.Key != GameConstants.ItemIntro && !item.Value && item.Key != GameConstants.ItemGameOver && item.Key != GameConstants.ItemMMWinAll && item.Key != GameConstants.ItemMMMiniBoss && item.Key != GameConstants.ItemMMBoss)
                {
                    HasMiniGameProgress = true;
                    break;
                }
            }

            // GetBackgroundSprite throws unless a BackgroundSprite named "CreditsCrowd" is already
            // in the object map. base.LoadContent runs last and sets IsLoaded.
            GetBackgroundSprite("CreditsCrowd").IsDrawEnabled = HasMiniGameProgress;
            base.LoadContent(ref content);
        }
        #endregion

        #region Class Methods

        private void OnScriptUseReturn()
        {
            if (!string.IsNullOrEmpty(NextGameState))
            {
                DrunkGame.Instance.SoundManager.PlaySFX(SoundEffectsList.ConfirmSelection);
                string param = string.Empty;
                DrunkGame.Instance.DrunkGameStateManager.SwitchState(ref NextGameState, ref param);
            }
        }

        public override void Update(ref GameTime gameTime)
        {
            DrawCounter = 0;

            // A on any of the four pads fast-forwards. The speed is reset every frame, so
            // releasing A restores -80.
            if (DrunkGame.Instance.InputHandler.isPressed(Buttons.A, PlayerIndex.One) || DrunkGame.Instance.InputHandler.isPressed(Buttons.A, PlayerIndex.Two) || DrunkGame.Instance.InputHandler.isPressed(Buttons.A, PlayerIndex.Three) || DrunkGame.Instance.InputHandler.isPressed(Buttons.A, PlayerIndex.Four))
            {
                AccSpeed = -180;
            }
            else
            {
                AccSpeed = -80;
            }

            // The heights of the lines already visible this frame, each in its own font.
            float visibleHeight = 0f;
            for(ushort i = 0; i < CreditsList.Count; i ++)
            {
                if(CreditsList[i].Passed == false)
                {
                    SpriteFont font = CreditsDictionary[CreditsList[i].FontName];
                    // The offset is the height of the lines already visible this frame. A new
                    // line is pushed down by this amount so it does not overlap the ones above it.
                    float offset = visibleHeight;

                    // At 60 frames per second, -80 * 0.0167 is about -1.33 units per frame, or -3
                    // while A is held.
                    float speed = AccSpeed*(float)gameTime.ElapsedGameTime.TotalSeconds;

                    CreditsList[i].Position = new Vector2(CreditsList[i].Position.X, CreditsList[i].Position.Y + speed);

                    if (CreditsList[i].Position.Y > EndPos)
                    {
                        // Every line starts at the same Y, so on the first Update all lines pass
                        // this check together and are stacked by cumulative height. With heights
                        // 30 and 40, the third line lands 70 below the first.
                        if(CreditsList[i].IsDrawEnabled == false)
                        {
                            CreditsList[i].Position = new Vector2(CreditsList[i].Position.X, CreditsList[i].Position.Y + offset);
                            CreditsList[i].IsDrawEnabled = true;
                        }
                        DrawCounter += 1;
                        visibleHeight += font.MeasureString(CreditsList[i].Text).Y;
                    }

                    if (CreditsList[i].Position.Y <= EndPos)
                    {
                        CreditsList[i].Passed = true;
                        CreditsList[i].IsDrawEnabled = false;
                        // DrawCounter - 1 is an int, and clamping to 0..100 keeps the ushort from
                        // wrapping below zero.
                        DrawCounter = Convert.ToUInt16(MathHelper.Clamp(DrawCounter - 1, 0, 100));
                    }
                }
            }

            if (DrawCounter == 0)
            {
                OnScriptUseReturn();
            }

            base.Update(ref gameTime);
        }

        public override void Draw(ref GameTime gameTime)
        {
            base.Draw(ref gameTime);

            ushort j = 0;

            // Lines pass in list order because they are stacked top to bottom, so the drawn range
            // is j to j + DrawCounter - 1.
            while (CreditsList[j].Passed)
            {
                j++;
                if (j >= CreditsList.Count)
                {
                    break;
                }
            }

            for (ushort i = 0; i < DrawCounter; i++)
            {
                int index = i + j;
                if (CreditsList[index].IsDrawEnabled == true && !string.IsNullOrEmpty(CreditsList[index].Text))
                {
                    SpriteFont font = CreditsDictionary[CreditsList[index].FontName];
                    DrunkGame.Instance.SpriteBatch.DrawString(font, CreditsList[index].Text,
                                               CreditsList[index].Position, CreditsList[index].FontColor,
                                               0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.2f);
                }
            }
        }
        #endregion
    }
}
