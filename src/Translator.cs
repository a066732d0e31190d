using System.Collections.Generic;

namespace Renlenia
{
    public static class Translator
    {
        /// <summary>
        /// The text table, by text id; the host fills it.
        /// </summary>
        public static readonly Dictionary<string, string> Texts = new Dictionary<string, string>();

        /// <summary>
        /// The text of an id; an id with no entry comes back as it is.
        /// </summary>
        public static string get(string id)
        {
            string text;
            return id != null && Texts.TryGetValue(id, out text) ? text : id;
        }
    }
}
