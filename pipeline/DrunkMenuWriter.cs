/*
 * Serializes a whole menu: who controls it, its pulsate and magnify flags, its screens, which
 * screens hide the extra elements, and those extra elements.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a DrunkMenu in the order DrunkMenuContentReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class DrunkMenuWriter : ContentTypeWriter<DrunkMenu>
    {
        protected override void Write(ContentWriter output, DrunkMenu value)
        {
            // The controlling player list comes first through WriteObject; the two flags after it
            // are raw writes.
            output.WriteObject(value.ControllingPlayerList);
            output.Write(value.Pulsate);
            output.Write(value.Magnify);
            // The screen list goes through WriteObject, so each screen is written by its
            // registered writer and each of its entries by its own entry writer. Loading the whole
            // menu therefore depends on every one of those writers matching its reader.
            output.WriteObject(value.ScreenList);
            output.WriteObject(value.HideAdditionalElementsOnChangeScreens);
            output.WriteObject(value.AdditionalMenuElements);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.DrunkMenuContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.DrunkMenu, DrunkLib";
        }
    }
}
