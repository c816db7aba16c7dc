using System;

namespace AM.UI
{
    /// <summary>
    /// One row of the interaction panel: its label and what choosing it runs.
    /// </summary>
    public class InteractionOption
    {
        public string text;
        public Action callback;

        public InteractionOption(string text, Action callback)
        {
            this.text = text;
            this.callback = callback;
        }
    }
}
