/*
 * Serializes one script as three raw values, its event name, its action and its extra action
 * parameters, and names the script reader and runtime type.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Core;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a Script in the order ScriptContentReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class ScriptWriter : ContentTypeWriter<Script>
    {
        protected override void Write(ContentWriter output, Script value)
        {
            // The values carry no markers, so the reader takes event name, then action, then
            // parameters by position.
            output.Write(value.EventName);
            output.Write(value.Action);
            output.Write(value.AdditionalActionParams);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.ScriptContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Core.Script, DrunkLib";
        }
    }
}
