using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace DrunkLib.Util
{
    public static class DrunkHelper
    {
        public const string MENU_TEXTURE_PATH = "Textures/Menu/";
        public const string MENU_ELEMENTS_PATH = "Textures/Menu/Elements/";

        #region metodi helper

        /// <summary>
        /// algoritmo Q(F) che calcola in O(log(n)) il valore dell'n-esimo numero di Fibonacci
        /// </summary>
        static ulong[] Q(int n, ulong[] r)
        {
            if (n <= 1) { return r; }

            Q(n / 2, r);

            ulong v1 = r[0];
            ulong v2 = r[1];
            ulong v3 = r[2];

            r[0] = v1 * v1 + v2 * v2;
            r[1] = v1 * v2 + v2 * v3;
            r[2] = v2 * v2 + v3 * v3;

            if (n % 2 > 0)
            {
                v1 = r[0];
                v2 = r[1];
                v3 = r[2];

                r[0] = v1 + v2;
                r[1] = v1;
                r[2] = v2;
            }
            return r;
        }

        /// <summary>
        /// Converte stringhe tipo "x,y" in Vector2
        /// </summary>
        public static Vector2 ToVector2(string s)
        {       
            string[] xy = s.Split(new[] { ' ', ',', ':' }, StringSplitOptions.RemoveEmptyEntries);
            // Separators are space, comma or colon, also together as in "1, 2", parsed with en-US
            // culture so "." is the decimal point. Example: "1.5,2" gives (1.5, 2).
            return new Vector2(float.Parse(xy[0], new System.Globalization.CultureInfo("en-US")), float.Parse(xy[1], new System.Globalization.CultureInfo("en-US")));
        }
        #endregion

        #region Msg Box X360 style
        static IAsyncResult messageBoxResult;
        static Queue<Messaggio> AllMsgs;
        static volatile bool MsgBoxOpen = false;
        /// <summary>
        /// restituisce l'n-esimo numero della serie di Fibonacci
        /// </summary>
        internal static ulong fibonacci(int n)
        {
            // fibonacci(1) and fibonacci(2) return 1; ulong wraps silently for large n.
            if (n < 1) return 0;
            if (n < 3) return 1;
            ulong[] matrix = { 1, 1, 0 };

            Q(n - 1, matrix);
            return matrix[0];
        }

        /// <summary>
        /// calcola la serie di Gauss fino a n
        /// </summary>
        public static double gauss_serie(int n)
        {
            // n(n+1)/2 computed in int before the halving. Example: n=4 gives 10.
            return ((n * n + n) * 0.5);
        }
        

        /// <summary>
        /// restituisce il numero di messaggi nella lista dei messaggi
        /// </summary>     
        public static int msgcount()
        {
            return AllMsgs == null ? 0 : AllMsgs.Count;
        }




        /// <summary>
        /// posa una richiesta di comparsa dell'XBOX MsgBox, utilizzando un oggetto Messaggio come contenitore
        /// di informazioni
        /// </summary>
        public static void spoolMsgBox()
        {
            //se non abbiamo inizializzato la struttura, oppure non ci sono richieste non facciaom nulla
            if (AllMsgs == null || AllMsgs.Count == 0 || MsgBoxOpen) return;

            if (Guide.IsVisible) return;

            Messaggio mymsg = AllMsgs.Dequeue();

            try
            {
                Guide.BeginShowMessageBox(mymsg.player, mymsg.titolo, mymsg.messaggio, mymsg.bottoni, 0, MessageBoxIcon.Warning, SetMsgBoxOpenFalse, null);
                MsgBoxOpen = true;
            }
            catch (Exception e)
            {
                // A failed show drops that message and leaves MsgBoxOpen false, so the next one
                // can try.
                string foo = e.Message;
            }
        }

        private static void SetMsgBoxOpenFalse(IAsyncResult result)
        {
            if (result.IsCompleted)
                MsgBoxOpen = false;
        }

        /// <summary>
        /// aggiunge un messaggio ad una coda per la visualizzazione delle Xbox MsgBox tramite la spoolMsgBox
        /// </summary>
        public static void MsgBox(string text, PlayerIndex pi)
        {
            // inizializziamo la struttura se richiesto la prima volta
            if (AllMsgs == null)
                AllMsgs = new Queue<Messaggio>();

            // Every queued box has the same network-error title, whatever the text.
            Messaggio messaggio = new Messaggio("ONLINE NETWORK ERROR " + pi.ToString(), text, pi);

            AllMsgs.Enqueue(messaggio);

        }
        #endregion
		#region storagecontainer
		
		 /// <summary>
        /// restituisce lo storagecontainer di nome containerName per la chiamata storage_container(...)
        /// </summary>
        public static StorageContainer getstoragecontainer(string containerName, PlayerIndex playerIdx)
        {                                                               
			// Open a storage container, device selector if need be
            if (messageBoxResult == null)
            {
                // make async call to display device selector
				messageBoxResult = Guide.BeginShowStorageDeviceSelector(playerIdx,null,null);
                return null;
            }
            // is the async device selection completed yet?
            if (!messageBoxResult.IsCompleted)
            {
                return null;
            }
            // get the result from the async call and clear our messageBoxResult
            StorageDevice device =Guide.EndShowStorageDeviceSelector(messageBoxResult);
            messageBoxResult = null;
			if (device == null)
					throw new ArgumentException(@"No storage device was selected. Game assets will not be saved.");
			// open the storage container
			return device.OpenContainer(containerName);
        }//getstoragecontainer
        
        /// <summary>
        /// restituisce la stringa del path completo del file "nomefile" dentro lo storagecontainer "c"
        /// </summary>
        public static string getxboxpath(StorageContainer c, string nomefile)
        {
          return Path.Combine(c.Path,nomefile);
        }
		#endregion
    }


}
