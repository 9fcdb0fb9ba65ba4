/*
 * Serializes one menu screen: its title, type and font, its navigation, backgrounds and colors,
 * and its layout offsets. Then come its position recalculation range, its state and scripts, and
 * finally its entries and extra elements. The layout mixes raw writes with WriteObject calls, so
 * every call must keep both its place and its kind to match MenuScreenContentReader.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a MenuScreen in the order MenuScreenContentReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class MenuScreenWriter : ContentTypeWriter<MenuScreen>
    {
        protected override void Write(ContentWriter output, MenuScreen value)
        {
            output.Write(value.MenuTitle);
            // Type goes through WriteObject even though the title and font around it are raw
            // writes.
            output.WriteObject(value.Type);
            output.Write(value.AssetFont);
            output.Write(value.AllowMultipleSelections);
            // The next and previous entries go through WriteObject; OnBackGoToMenu follows them as
            // a raw value.
            output.WriteObject(value.NextMenuEntry);
            output.WriteObject(value.PrevMenuEntry);
            output.Write(value.OnBackGoToMenu);
            output.WriteObject(value.BackgroundImages);
            output.Write(value.SelectedColor);
            output.Write(value.UnselectedColor);
            output.Write(value.OnLeaveResetPos);
            output.Write(value.StartPosition);
            output.Write(value.ElementsOffset);
            output.Write(value.TextOffset);
            output.Write(value.IgnoreParentEffectsOnTextandImages);
            output.Write(value.Pulsate);
            output.Write(value.Magnify);
            // The recalculation range is written From, then To, then StartPositionOnRecalc, and
            // the reader must take them in that order.
            output.Write(value.RestartCalculatingPosFrom);
            output.Write(value.RestartCalculatingPosTo);
            output.Write(value.StartPositionOnRecalc);
            output.WriteObject(value.ScreenState);
            output.WriteObject(value.ScriptList);
            // Each entry is written with its own type, so the matching entry reader reads it.
            output.WriteObject(value.MenuEntries);
            // The extra screen elements are written last, after the entries, so the reader must
            // take them last too.
            output.WriteObject(value.AdditionalMenuScreenElements);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.MenuScreenContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.MenuScreen, DrunkLib";
        }
    }
}
