using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Utils
{
    /// <summary>
    /// Watches the keys pressed in a form (through KeyPreview) and calls subscribers when their
    /// key sequence is typed. Auto-repeat of a held key does not count as a new press.
    /// </summary>
    public class KeyTracker
    {
        public enum MatchType
        {
            /// <summary>The keys must be pressed in exactly the given order.</summary>
            Strict
        }

        private class Subscription
        {
            public List<Keys> sequence;
            public Action on_match;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private readonly List<Keys> _typed = new List<Keys>();
        private readonly HashSet<Keys> _down = new HashSet<Keys>();

        public KeyTracker(Form form)
        {
            form.KeyPreview = true;
            form.KeyDown += Form_KeyDown;
            form.KeyUp += Form_KeyUp;
        }

        public void SubscribeToSequence(List<Keys> sequence, MatchType match, Action on_match)
        {
            _subscriptions.Add(new Subscription { sequence = new List<Keys>(sequence), on_match = on_match });
        }

        private void Form_KeyUp(object sender, KeyEventArgs e)
        {
            _down.Remove(e.KeyCode);
        }

        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (!_down.Add(e.KeyCode))
                return;     // auto-repeat

            _typed.Add(e.KeyCode);
            int longest = 0;
            foreach (Subscription s in _subscriptions)
                longest = Math.Max(longest, s.sequence.Count);
            while (_typed.Count > longest)
                _typed.RemoveAt(0);

            foreach (Subscription s in _subscriptions.ToArray())
            {
                int n = s.sequence.Count;
                if (n == 0 || _typed.Count < n)
                    continue;
                bool match = true;
                for (int i = 0; i < n && match; i++)
                    match = _typed[_typed.Count - n + i] == s.sequence[i];
                if (match)
                {
                    _typed.Clear();
                    s.on_match();
                    break;
                }
            }
        }
    }
}
