/*
 * Formats an Entry's text against a mask as the user types. Setting Mask records every non-'X'
 * character as a literal at its index. Each text change then trims input longer than the mask, or
 * inserts any missing literal at its index and writes the result back. Writing the text back
 * raises the text-changed event again, and this repeats until the text no longer changes.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace TelnoZa.Views.Behaviors
{
    public class MaskedBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Index-to-literal map built from Mask; null when Mask is null or empty, which turns
        /// formatting off.
        /// </summary>
        IDictionary<int, char> _positions;

        string _mask = "";
        public string Mask
        {
            get => _mask;
            set
            {
                _mask = value;
                SetPositions();
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var dictionary = new Dictionary<int, char>();

            for (int i = 0; i < Mask.Length; i++)
            {
                var c = Mask[i];
                if (c != 'X')
                    dictionary.Add(i, c);
            }
            _positions = dictionary;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Entry entry = sender as Entry;
            string text = entry.Text;

            if (string.IsNullOrWhiteSpace(text) || _positions == null)
                return;

            // Avoid going out of bounds
            if (text.Length > _mask.Length)
            {
                // Writing Text re-raises TextChanged, so input that overflows by several
                // characters is trimmed one character per event.
                entry.Text = text.Remove(text.Length - 1);
                return;
            }
                

            // For mask "XXX-XXX", typing "1234" finds '4' at index 3, inserts '-' and gives
            // "123-4"; the re-raised event then sees '-' there and changes nothing.
            foreach (var pos in _positions)
            {
                if (text.Length >= pos.Key + 1)
                {
                    var value = pos.Value.ToString();
                    if (text.Substring(pos.Key, 1) != value)
                        text = text.Insert(pos.Key, value);
                }
            }

            if (entry.Text != text)
                entry.Text = text;
        }
    }
}
