/*
 * Sets a Button's normal or highlighted colour by reading its ColorBlock, changing one field and
 * assigning the block back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorretix
{
    public static class ButtonExtensions
    {
        public static void SetNormalColor(this Button button, Color c)
        {
            ColorBlock colorBlock = button.colors;
            colorBlock.normalColor = c;
            // ColorBlock is a struct, so this assignment is what applies the change.
            button.colors = colorBlock;
        }

        public static void SetHighlightedColor(this Button button, Color c)
        {
            ColorBlock colorBlock = button.colors;
            colorBlock.highlightedColor = c;
            button.colors = colorBlock;
        }
    }
}
