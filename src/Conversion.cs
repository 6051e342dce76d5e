/*
 * Formats numbers as short display strings. Both methods first round the value to a whole-number
 * string and then pick a case by its digit count. StringUnitSix groups the digits with a comma and
 * adds a letter for every three digits it drops. StringUnit keeps up to three leading digits,
 * sometimes with one decimal, and adds a suffix from the unit table.
 */
using System.Collections.Generic;
using UnityEngine;
public class Conversion : MonoBehaviour {
    /// <summary>
    /// Suffix table indexed by (digits - 1) / 3: entry 0 is empty, then k, M, B, T, then doubled
    /// letters. Its 41 entries cap StringUnit at 123 digits.
    /// </summary>
    private static string[] unit = { "", "k", "M", "B", "T", "aa", "bb", "cc", "dd", "ee", "ff", "gg", "hh", "ii", "jj", "kk", "ll", "mm", "nn", "oo", "pp", "qq", "rr", "ss", "tt", "uu", "vv", "ww", "xx", "yy", "zz", "AA", "BB", "CC", "DD", "EE", "FF", "GG", "HH", "II", "JJ" };
    /// <summary>
    /// 自定义做多展示6位数算法
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static string StringUnitSix (float v) {
        string str = "";
        // Values that round to zero, negatives included, print as "0".
        if (v < 0.5f) {
            str = "0";
        } else {
            // The "##" format rounds to a whole number with no group separators, so the string
            // length equals the digit count.
            str = v.ToString ("##");
        }

        int count = str.Length;
        // Up to six digits print in full, with one comma before the last three, so 12345 becomes
        // "12,345".
        if (count <= 6) {
            if (count <= 3) {
                return str;
            } else {
                return str.Insert (count - 3, ",");
            }
        }
        if (count <= 9) {
            // Each wider band drops three more trailing digits and puts a comma before the last
            // three that remain, so at most six digits show. For example, 1234567 loses "567",
            // becomes "1,234" and gets "K".
            str = str.Remove (count - 3, 3);
            return str.Insert (count - 6, ",") + "K";
        } else if (count <= 12) {
            str = str.Remove (count - 6, 6);
            return str.Insert (count - 9, ",") + "M";
        } else if (count <= 15) {
            str = str.Remove (count - 9, 9);
            return str.Insert (count - 12, ",") + "G";
        } else if (count <= 18) {
            str = str.Remove (count - 12, 12);
            return str.Insert (count - 15, ",") + "T";
        } else if (count <= 21) {
            str = str.Remove (count - 15, 15);
            return str.Insert (count - 18, ",") + "P";
        } else if (count <= 24) {
            str = str.Remove (count - 18, 18);
            return str.Insert (count - 21, ",") + "E";
        } else if (count <= 27) {
            str = str.Remove (count - 21, 21);
            return str.Insert (count - 24, ",") + "Z";
        } else if (count <= 30) {
            str = str.Remove (count - 24, 24);
            return str.Insert (count - 27, ",") + "Y";
        } else {
            // Anything longer than 30 digits falls back to "0".
            return "0";
        }
    }
    /// <summary>
    /// 各种单位换算
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static string StringUnit (double v) {
        string str = "";
        // Values up to 0.9 show as "0"; the float literal is widened to double for the comparison.
        if (v <= 0.9f) {
            str = "0";
        } else {
            str = v.ToString ("##");
        }

        int count = str.Length;
        if (count <= 3) {
            return str;
        }

        // Past 123 digits there is no suffix left, so the result is "0".
        if (count <= unit.Length * 3) {
            // cut counts three-digit groups and remain is the number of leading digits in the top
            // group. Digits after the first two or three are dropped, not rounded.
            int cut = count / 3;
            int remain = count % 3;
            if (remain == 1) {
                // With one leading digit, two digits are kept and a dot goes after the first. So
                // 1290 becomes "12", then "1.2", then "1.2k".
                str = str.Remove (count + 1 - 3 * cut, 3 * cut - 1);
                str = str.Insert (1, ".");
                // A zero decimal is removed together with its dot, so 1000 goes from "1.0" to "1"
                // and prints "1k".
                if (str.EndsWith ("0")) {
                    str = str.Remove (str.Length - 2, 2);
                }
            } else if (remain == 2) {
                // With two leading digits, three are kept and the dot goes after the second, so
                // 12345 gives "12.3k". A trailing ".0" is not removed in this case.
                str = str.Remove (count + 1 - 3 * cut, 3 * cut - 1);
                str = str.Insert (2, ".");
            } else if (remain == 0) {
                // With three leading digits, only those are kept, with no decimal, so 123456 gives
                // "123k".
                str = str.Remove (count + 3 - 3 * cut, 3 * cut - 3);
            }
            // For 1234567, (7 - 1) / 3 = 2 picks "M".
            return str + unit[(count - 1) / 3];
        } else {
            return "0";
        }
    }
}
