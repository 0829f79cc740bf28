/*
 * Simulates one keypress in the Revit main window by giving it focus and then posting a key-down
 * and key-up message pair to its handle. The handle comes from the ribbon framework's application
 * window. The scan code placed in each message is looked up from the character's value.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Windows;

using System.Runtime.InteropServices;

namespace PlateDraw_Pxml
{
    public class RevitMainWindow
    {
        [DllImport("USER32.DLL")]
        public static extern bool PostMessage(
          IntPtr hWnd, // handle to destination window
          uint msg, // message
          uint wParam, // first message parameter
          uint lParam // second message parameter
        );

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("user32.dll", EntryPoint = "SetFocus", SetLastError = true)]
        private static extern IntPtr SetFocus(IntPtr hWnd);

        public static void sendKey(int letter)
        {
            // Values outside 1 to 255 are ignored and nothing is sent.
            if (letter > 0 && letter < 256)
                sendKey((char)letter);
        }

        public static IntPtr getHandle()
        {
            return ComponentManager.ApplicationWindow;
        }

        public static void setFocus()
        {
            SetFocus(ComponentManager.ApplicationWindow);
        }

        public static void sendKey(char letter)
        {
            IntPtr revitHandle = ComponentManager.ApplicationWindow;
            SetFocus(revitHandle);
            // The character's numeric value is used as a virtual-key code and mapped to its
            // hardware scan code.
            uint scanCode = MapVirtualKey(letter, (uint)MVK_MAP_TYPE.VKEY_TO_SCANCODE);

            // The scan code is shifted into bits 16 and up of lParam and merged with the fixed
            // flag bits for each message kind.
            uint up = (uint)WH_KEYBOARD_LPARAM.KEYUP | (scanCode << 16);
            uint down = (uint)WH_KEYBOARD_LPARAM.KEYDOWN | (scanCode << 16);

            // PostMessage queues the messages without waiting, so the key is handled after this
            // method returns; down is queued before up.
            PostMessage(revitHandle, (uint)KEYBOARD_MSG.WM_KEYDOWN, letter, down);
            PostMessage(revitHandle, (uint)KEYBOARD_MSG.WM_KEYUP, letter, up);
        }

        private enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 256,
            WM_KEYUP = 257,
        }

        private enum WH_KEYBOARD_LPARAM : uint
        {
            KEYDOWN = 1,
            KEYUP = 3221225473,
        }

        private enum MVK_MAP_TYPE : uint
        {
            VKEY_TO_SCANCODE = 0,
            SCANCODE_TO_VKEY = 1,
            VKEY_TO_CHAR = 2,
            SCANCODE_TO_LR_VKEY = 3,
        }
    }

}
