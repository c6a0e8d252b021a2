// Plain stand-in for TextMeshPro's TextMeshProUGUI: nothing is drawn, each new text is written to
// the console with its object's name.
using System;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        string shown;

        public string text
        {
            get => shown;
            set
            {
                if (value != shown)
                    Console.WriteLine(gameObject.name + ": " + value);
                shown = value;
            }
        }
    }
}
