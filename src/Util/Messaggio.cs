using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;


namespace DrunkLib.Util
{
    /// <summary>
    /// struttura che contiene le informazioni necessarie a creare un MsgBox sull'XBox360
    /// </summary>
    public class Messaggio
    {
        public PlayerIndex player;
        public string messaggio, titolo;
        public string[] bottoni;

        public Messaggio(string titolo, string messaggio, PlayerIndex p)
        {        
            this.titolo = titolo;
            this.messaggio = messaggio;
            this.player = p;
            // Each box has a single "Ok" button.
            this.bottoni = new string[] { "Ok" };
        }
    }
    
}
