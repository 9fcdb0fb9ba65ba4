using System;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Core;

namespace DrunkLib.ContentReaders
{
    public class ScriptContentReader : ContentTypeReader<Script>
    {
        /// <summary>
        /// This is how we read our script from file back in our game code.
        /// </summary>
        /// <returns>An Script instance</returns>
        protected override Script Read(ContentReader input, Script existingInstance)
        {
            Script script = new Script();
            // The three strings are read in a fixed order: event name, action, then extra
            // parameters.
            script.EventName = input.ReadString();
            script.Action = input.ReadString();
            script.AdditionalActionParams = input.ReadString();
            return script;
        }
    }
}
