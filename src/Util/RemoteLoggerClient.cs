/*
 * Every member has an empty body. Log discards its message, and Update, RemoteBoot and
 * RemoteShutdown do nothing, so calling any of them has no effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace DrunkLib.Util
{
    public class RemoteLoggerClient
    {
        public RemoteLoggerClient()
        {
        }

        public void Log(string Message)
        {
        }

        #region remote handling

        void RemoteBoot()
        {

        }

        void RemoteShutdown(object sender, NetworkSessionEndedEventArgs e)
        {

        }

        #endregion

        #region MainLoop

        public void Update(ref GameTime gameTime)
        {

        }
        #endregion
    }
}
