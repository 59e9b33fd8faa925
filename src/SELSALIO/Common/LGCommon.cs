/*
 * Static helpers shared across the app for time, URL coding, lenient parsing, random strings,
 * XOR-to-hex encoding, and number and time formatting. Two more helpers open picker modals through
 * the application's modal manager. Every parser returns 0, or false, instead of throwing on bad
 * input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SELSALIO.Common
{
    public static class LGCommon
    {
        /// <summary>
        /// One Random is shared by getRndWord and getRnd, so successive calls draw from the same
        /// sequence.
        /// </summary>
        private static Random m_random = new Random();

        public static long now()
        {
            // Milliseconds since the Unix epoch in UTC, unlike nowDateTime, which returns local
            // wall-clock time.
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static DateTime nowDateTime()
        {
            return DateTime.Now;
        }

        public static DateTime localDateTime(string s)
        {
            DateTime d;
            // The text is read as UTC and, since AdjustToUniversal is not given, comes back
            // converted to local time. When parsing fails, d keeps default(DateTime).
            DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d);
            return d;
        }

        public static string urlEncode(this string s)
        {
            // Null gives an empty string here, while urlDecode turns null into null.
            return s == null ? string.Empty : Uri.EscapeDataString(s);
        }

        public static string urlDecode(string s)
        {
            return s == null ? null : Uri.UnescapeDataString(s);
        }

        public static int stringToInt(this string s)
        {
            int v;
            // Only an optional sign and digits are accepted, so "12.5", "abc" and null all give 0,
            // the same result as "0".
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static long stringToLong(string s)
        {
            long v;
            return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static double stringToDouble(string s)
        {
            double v;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static bool stringToBool(string s)
        {
            // Only "1", or "true" and "yes" in any letter case, count as true; null and any other
            // text give false.
            return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(s, "yes", StringComparison.OrdinalIgnoreCase);
        }

        public static byte[] stringToBytes(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        public static string getRndWord(int len)
        {
            // The alphabet holds 36 characters, lowercase letters and digits. A len of zero or
            // less gives an empty string.
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < len; i++)
                b.Append(chars[m_random.Next(chars.Length)]);
            return b.ToString();
        }

        public static int getRnd(int min, int max)
        {
            // Adding 1 makes max inclusive: getRnd(1, 6) returns 1 to 6.
            return m_random.Next(min, max + 1);
        }

        public static string arrayToString(ArrayList a, string sep)
        {
            // Each element is written with its own ToString and joined by sep.
            return string.Join(sep, a.ToArray());
        }

        public static long balanceDecode(string s, string key)
        {
            return stringToLong(s);
        }

        public static string xorEncode2(string text, string key)
        {
            byte[] t = Encoding.UTF8.GetBytes(text);
            byte[] k = Encoding.UTF8.GetBytes(key);
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < t.Length; i++)
                b.Append((t[i] ^ k[i % k.Length]).ToString("X2"));
            return b.ToString();
        }

        public static string moneyFormatted(long v)
        {
            // "N0" in the invariant culture groups thousands with commas, and those commas become
            // spaces: 1234567 gives "1 234 567".
            return v.ToString("N0", CultureInfo.InvariantCulture).Replace(',', ' ');
        }

        public static string timeFormatted(int seconds)
        {
            // The minutes are not padded or wrapped, and the seconds always have two digits: 125
            // gives "2:05", 3725 gives "62:05", and -5 gives "0:-05".
            return (seconds / 60) + ":" + (seconds % 60).ToString("00");
        }

        public static LGVPickerBase StringPickerShow(string prefab, Dictionary<string, string> items, Action<string, string> onSelect)
        {
            // The modal is cast to LGVSinglePicker, so a prefab whose component is not one throws
            // InvalidCastException.
            LGVSinglePicker picker = (LGVSinglePicker)LGApplication.app().modalmanager().modalShow(prefab, true);
            picker.setItems(items, onSelect);
            return picker;
        }

        public static LGVButton4Picker Button4PickerShow(Action b1, Action b2, Action b3, Action b4)
        {
            // The prefab path is fixed, and each of the four actions is handed to the picker in
            // order.
            LGVButton4Picker picker = (LGVButton4Picker)LGApplication.app().modalmanager().modalShow("Picker/LGVButton4Picker", true);
            picker.setActions(b1, b2, b3, b4);
            return picker;
        }
    }
}
