using System;
using System.Collections;

namespace DrunkLib.Util
{
	/// <summary>
    /// Buffer circolare di stringhe, funziona solo con stringhe.
	/// </summary>
	public class BufferCircolareStr
	{
        #region Member
				
		private string[] place;
		private int MaxSize;			//size del buffer
		private int pivot;				//indice del primo elemento nel buffer
		#endregion

		#region Property
		private int _size;

        /// <summary>
        /// Elementi nel buffer (0 se vuoto, max se completo)
        /// </summary>
        public int size 
        {
            get { return _size; }
        }

        /// <summary>
        /// Setter
        /// </summary>
        void _setsize(int value) { _size = value; }
        #endregion

        #region Constructor
        /// <summary>
        /// Crea il buffer circolare, puntatori a 0.
        /// </summary>
        /// <param name="len">Il numero di elementi.</param>
		public BufferCircolareStr(int len)
		{
			MaxSize = len;
			place = new string[len];
			Clear();
		}
		#endregion

		#region Metodi helper

		/// <summary>
		/// Emula il ben noto almost_word_wrap(), per visualizzare testo nei font X360
        /// nb: non supporta multi font.
		/// </summary>
		public static string[] Wrap(string text, int maxLength)
		{
			//trasformiamo tab in space
			text = text.Replace("\t", " ");

			//trasformiamo i ritorni a capo in space
			text = text.Replace("\r\n", " ");
			text = text.Replace("\r", " ");
            text = text.Replace("\n", " ");
            text = text.Replace("¬", " ");
            text = text.Replace("¡", "-");
            text = text.Replace("∙", "*");
            text = text.Replace("º", " ");
            text = text.Replace(" ", " ");

			string[] words = text.Split(' ');
			int currLength = 0;
			// Only a capacity hint; maxLength of zero throws DivideByZeroException.
			ArrayList lines = new ArrayList(text.Length / (maxLength));
			string local = string.Empty;

            bool disable_size_param = false;

			foreach (string currentWord in words)
			{
				//non considerare parole vuote
				if (currentWord.Length > 0)
				{
                    // se una riga comincia con queste lettere...non scappa
                    if (currentWord.Substring(0, 1) == "|")
                        disable_size_param = true;

                    if (disable_size_param)
                    {
                        // evita i caratteri accumulati
                        if (local.EndsWith("¬"))
                        {
                            local += currentWord;
                        }
                        else
                        {
                            local += " " + currentWord;
                        }

                        // cerca la fine...se la trova
                        if (currentWord.IndexOf("|", 1) > -1)
                            disable_size_param = false;

                        continue;
                    }

					// Counts one space per word, so a line stays under maxLength. Example with
					// maxLength 10: "aa bb cc" fits as " aa bb cc" with length 9.
					if (currLength + currentWord.Length + 1 < maxLength)
					{
						// Lines after the first begin without the leading space, but the first
						// line keeps it.
						local += " " + currentWord;
                        currLength += (currentWord.Length + 1);
					}
					else
					{
						// A single word longer than maxLength still takes a line of its own
						// without being cut.
						if (local != string.Empty)
							lines.Add(local);
						local = currentWord;
						currLength = currentWord.Length;

					}//else
				}
				else
					continue;
					
			}//foreach

			if (local != string.Empty)
				lines.Add(local);

			string[] ret = new string[lines.Count];
			lines.CopyTo(ret, 0);
			return ret;
		}//Wrap()
		#endregion

		#region Metodi

		/// <summary>
		/// Inserisce un elemento (string) in coda, restituisce il numero di elementi.
		/// </summary>
		public int Push(string str)
		{
            int ret;
            lock (this)
            {
                if (size == MaxSize)
                {
                    TailPop();
                    ret = Push(str);
                }
                else
                {
                    // Writes just past the newest element. Example: MaxSize 4, pivot 3, size 2
                    // gives slot 1.
                    place[(pivot + size) % MaxSize] = str;
                    _setsize(size + 1);
                    ret = size;
                } 
            }

            return ret; 
		}//Push()

        /// <summary>
        /// Alternativa al Push() che incapsa un wrap, utile per le console multi linea.
        /// </summary>
        public int Print(string str, int wrap)
        {          
            //push
            return Push(String.Join("¬", Wrap(str, wrap)));
        }

        /// <summary>
        /// Alternativa al Push() che incapsa un wrap, utile per le console multi linea.
        /// Se non specificato il wrap è di 100 caratteri.
        /// </summary>
        public int Print(string str)
        {
            return Print(str, 100);
        }

        /// <summary>
		/// Rimuove l'ultimo elemento della coda.
		/// </summary>
		public string TailPop()
		{
            string ret;
            lock (this)
            {
                ret = TailRead();
                if (size > 0)
                {
                    pivot++;
                    pivot %= MaxSize;
                    _setsize(size - 1);
                }
            }	
			return ret;
		}//TailPop()


		/// <summary>
		/// Legge l'ultimo elemento della coda.
		/// </summary>
		public string TailRead()
		{
            if (size == 0){ return string.Empty; }
			return place[pivot];
		}//TailRead()


		/// <summary>
		/// Pulisce (resetta; vuota) la lista circolare.
		/// </summary>
		public void Clear()
		{
            lock (this)
            {
                int i = 0;
                //cancella le stringhe in memoria
                for (i = 0; i < MaxSize; i++)
                {
                    place[i] = string.Empty;
                }

                pivot = 0;
                _setsize(0);
            }
		}//Clear()

        /// <summary>
        /// Restituisce tutti gli elementi di Buffer nell'ordine,
        /// validi per il resize della console, serrati sul \n.
        /// </summary>
        public string Dump()
        {
            int i = 0;
            string ret = string.Empty;
            lock (this)
            {
                if (size == 0) { return "";} //nulla nel buffer

                // Walks in age order from pivot, wrapping with modulo; every entry ends with "\n".
                for (i = pivot; i < pivot + size; i++)
                {
                    ret += place[i % MaxSize] + "\n";
                }
            }
            return ret;
        }//Dump()
        #endregion
	}//class
}//namespace
