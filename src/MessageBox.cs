using System;
using Davinci.Unity.Utils;

namespace Renlenia
{
    /// <summary>
    /// メッセージボックス: one box at a time; it keeps what it shows until it is answered with select.
    /// </summary>
    public class MessageBox : UniqueComponent<MessageBox>
    {
        public enum Selected { Yes, No, Ok }

        private Action<Selected> onSelect;

        public string Title { get; private set; }

        public string Message { get; private set; }

        public bool IsShown { get; private set; }

        /// <summary>True for a Yes/No box, false for an OK box.</summary>
        public bool IsYesNo { get; private set; }

        public void confirm(string title, string message, Action<Selected> onSelect)
        {
            show(title, message, onSelect, false);
        }

        public void yesNo(string title, string message, Action<Selected> onSelect)
        {
            show(title, message, onSelect, true);
        }

        public void show(string title, string message, Action<Selected> onSelect, bool isYesNo)
        {
            Title = title;
            Message = message;
            IsYesNo = isYesNo;
            IsShown = true;
            this.onSelect = onSelect;
        }

        /// <summary>The player's answer: closes the box, then calls its handler.</summary>
        public void select(Selected selected)
        {
            var handler = onSelect;
            onSelect = null;
            IsShown = false;
            if (handler != null)
            {
                handler(selected);
            }
        }
    }
}
