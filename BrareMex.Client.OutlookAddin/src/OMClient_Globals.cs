/*
 * Static helpers for finding and comparing phone-number-like strings. NumberGrab scans free text
 * one character at a time, building a buffer of digits and allowed separators. At each break it
 * flushes the buffer through AddToNumberGrabList, which keeps candidates whose counted length is
 * in range. RemoveAnyNonDigit and FindFromRight normalise and match numbers by their trailing
 * digits. Both depend on the shared flag g_bUseSimpleNumberComparison; when it is false,
 * RemoveAnyNonDigit returns its input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Microsoft.Win32;

namespace BrareMex.Client.OutlookAddin
{
    internal class OMClient_Globals
    {
        internal static bool g_bUseSimpleNumberComparison = true;

        /// <summary>
        /// Strips every non-digit, then removes arg_sCutAtStart once if the digits begin with it.
        /// For example, "+49 (30) 1234" with "49" gives "301234". The prefix is compared against
        /// digits only, so a prefix containing non-digits never matches.
        /// </summary>
        internal static string RemoveAnyNonDigit(string arg_sIn, string arg_sCutAtStart)
        {
            if (string.IsNullOrEmpty(arg_sIn))
                return arg_sIn;

            if (!g_bUseSimpleNumberComparison)
                return arg_sIn;

            string sResult = null;
            Regex regex = new Regex(@"[^\d]");
            sResult = regex.Replace(arg_sIn, "");

            if (string.IsNullOrEmpty(arg_sCutAtStart))
                return sResult;

            if (sResult.StartsWith(arg_sCutAtStart))
                sResult = sResult.Substring(arg_sCutAtStart.Length);

            return sResult;
        }

        /// <summary>
        /// Returns true when both strings are equal ignoring case, or when arg_sFindWhere ends with
        /// arg_sFindWhat reduced to digits with leading zeros removed. For example, "0301234"
        /// becomes "301234", which is the tail of "+49301234", so the result is true.
        /// arg_sFindWhere is used as given, so a space or dash inside its tail prevents a match.
        /// </summary>
        internal static bool FindFromRight(string arg_sFindWhere, string arg_sFindWhat)
        {
            if (string.IsNullOrEmpty(arg_sFindWhat) || string.IsNullOrEmpty(arg_sFindWhere))
                return false;

            if (arg_sFindWhere.ToLower().CompareTo(arg_sFindWhat.ToLower()) == 0)
                return true;

            string sCorr = null;
            if (g_bUseSimpleNumberComparison)
                sCorr = RemoveAnyNonDigit(arg_sFindWhat, null);
            else
                sCorr = arg_sFindWhat;

            // An all-zero number becomes empty here and returns false below.
            while (sCorr.StartsWith("0"))
                sCorr = sCorr.Substring(1);

            if (string.IsNullOrEmpty(sCorr))
                return false;

            if (arg_sFindWhere.EndsWith(sCorr))
                return true;


            for (; sCorr.StartsWith("0"); sCorr = sCorr.Substring(1)) ;

            if (string.IsNullOrEmpty(sCorr))
                return false;

            if (arg_sFindWhere.EndsWith(sCorr))
                return true;
            return false;
        }

        /// <summary>
        /// Same as the full overload with letters allowed in the text.
        /// </summary>
        internal static int NumberGrab(string arg_sIn, int arg_iMinLen, int arg_iMaxLen, out List<string> arg_lstNumbers)
        {
            return NumberGrab(arg_sIn, arg_iMinLen, arg_iMaxLen, false, out arg_lstNumbers);
        }

        /// <summary>
        /// Returns how many distinct candidates were put into arg_lstNumbers. The min and max
        /// bounds are swapped when given in reverse order. Only digits, '#', '*' and '+' count
        /// toward a candidate's length; separators, brackets, blanks and 'i' do not.
        /// </summary>
        internal static int NumberGrab(string arg_sIn, int arg_iMinLen, int arg_iMaxLen, bool arg_bNoLettersAllowed, out List<string> arg_lstNumbers)
        {
            arg_lstNumbers = new List<string>();

            int iMaxLen = 20;
            int iMinLen = 6;
            if (arg_iMaxLen < arg_iMinLen)
            {
                iMinLen = arg_iMaxLen;
                iMaxLen = arg_iMinLen;
            }
            else
            {
                iMaxLen = arg_iMaxLen;
                iMinLen = arg_iMinLen;
            }

            if (string.IsNullOrEmpty(arg_sIn))
                return 0;

            // With arg_bNoLettersAllowed set, any letter other than A–D and I, in either case,
            // rejects the whole text and returns 0.
            if (arg_bNoLettersAllowed && new Regex(@"[E-HJ-Ze-hj-z]+").IsMatch(arg_sIn))
                return 0;

            string sNumBuf = string.Empty;
            char[] arrChars = arg_sIn.ToCharArray();
            long i = 0;
            long iAll = arrChars.GetLongLength(0);
            int iNumBufLen = 0;

            for (; i < iAll; ++i)
            {
                char cCurrentChar = arrChars[i];

                // An 'i' or 'I' never ends a buffer and never counts toward its length.
                if (cCurrentChar == 'i' || cCurrentChar == 'I')
                {
                    // 'i' is a number in some systems. But it is typically the first letter of a word
                    if (i < iAll - 1 && sNumBuf == string.Empty && char.IsDigit(arrChars[i + 1]))
                        sNumBuf += cCurrentChar.ToString();
                    continue;
                }

                if (char.IsDigit(cCurrentChar) || cCurrentChar == '#' || cCurrentChar == '*')
                {
                    sNumBuf += cCurrentChar.ToString();
                    iNumBufLen++;
                    continue;
                }

                if (cCurrentChar == '+')
                {
                    // '+' is kept at most once per buffer, and only when another character follows
                    // and either the buffer is blank or a digit comes next. The trim first drops a
                    // pending blank, so "+ 49" does not gain one.
                    if (i < iAll - 1 && !sNumBuf.Contains(cCurrentChar.ToString()) && (sNumBuf.Trim() == string.Empty || char.IsDigit(arrChars[i + 1])))
                    {
                        sNumBuf = sNumBuf.Trim();
                        sNumBuf += cCurrentChar.ToString();
                        iNumBufLen++;
                    }
                    continue;
                }

                // Line breaks and '^' end the current candidate.
                if (cCurrentChar == '\r' || cCurrentChar == '\n' || cCurrentChar == '^')
                {
                    AddToNumberGrabList(iMaxLen, iMinLen, ref sNumBuf, ref iNumBufLen, ref arg_lstNumbers);
                    continue;
                }

                // These separators are kept only after some content and before a digit. So
                // "030-1234" keeps its dash, while a dash before a blank is dropped.
                if (cCurrentChar == '-' || cCurrentChar == '\\' || cCurrentChar == '/' || cCurrentChar == '–' || cCurrentChar == 150 || cCurrentChar == '.')
                {
                    if (i < iAll - 1 && sNumBuf.Trim() != string.Empty && char.IsDigit(arrChars[i + 1]))
                        sNumBuf += cCurrentChar.ToString();
                    continue;
                }
                // Opening brackets are always kept; a closing one is kept only if its opening
                // partner is already in the buffer.
                if (cCurrentChar == '(' || cCurrentChar == '[' || cCurrentChar == '<' || cCurrentChar == '{')
                {
                    sNumBuf += cCurrentChar.ToString();
                    continue;
                }
                if (cCurrentChar == ')' && sNumBuf.Contains("("))
                {
                    sNumBuf += cCurrentChar.ToString();
                    continue;
                }
                if (cCurrentChar == ']' && sNumBuf.Contains("["))
                {
                    sNumBuf += cCurrentChar.ToString();
                    continue;
                }
                if (cCurrentChar == '>' && sNumBuf.Contains("<"))
                {
                    sNumBuf += cCurrentChar.ToString();
                    continue;
                }
                if (cCurrentChar == '}' && sNumBuf.Contains("{"))
                {
                    sNumBuf += cCurrentChar.ToString();
                    continue;
                }

                // The trim followed by the append keeps at most one blank between parts, so "030
                // 1234" stays one candidate, "030 1234".
                if (Char.IsWhiteSpace(cCurrentChar))
                {
                    sNumBuf = sNumBuf.Trim();
                    sNumBuf += cCurrentChar.ToString(); // guaranty exact one blank at the end only
                    continue;
                }

                // A colon discards the pending buffer without flushing it. For "12:30", "12" is
                // dropped, and "30" is later too short for the default minimum of 6.
                if (cCurrentChar == ':')
                {
                    sNumBuf = string.Empty;
                    iNumBufLen = 0;
                    continue;
                }

                // Any other character, such as a letter, ends the current candidate.
                AddToNumberGrabList(iMaxLen, iMinLen, ref sNumBuf, ref iNumBufLen, ref arg_lstNumbers);
            }

            // Flushes whatever remains at the end of the text.
            AddToNumberGrabList(iMaxLen, iMinLen, ref sNumBuf, ref iNumBufLen, ref arg_lstNumbers);

            return arg_lstNumbers.Count;
        }

        /// <summary>
        /// Keeps the buffer if its counted length is within [iMin, iMax] and it is not a lone 'i'.
        /// Before adding, it trims the buffer and cuts trailing '+', '-', slashes and opening
        /// brackets, and it skips duplicates. For example, "(030) 1234-5 " counts 8 and is added as
        /// "(030) 1234-5". The buffer and count are reset in every case.
        /// </summary>
        private static void AddToNumberGrabList(int iMax, int iMin, ref string sBuf, ref int iBufLen, ref List<string> arg_lstNumbers)
        {
            if (iBufLen >= iMin && iBufLen <= iMax && (sBuf.CompareTo("i") != 0 && sBuf.CompareTo("I") != 0))
            {
                sBuf = sBuf.Trim();
                while (sBuf.EndsWith("+") || sBuf.EndsWith("-") || sBuf.EndsWith(@"\") || sBuf.EndsWith("/") || sBuf.EndsWith("(") || sBuf.EndsWith("[") || sBuf.EndsWith("<") || sBuf.EndsWith("{"))
                    sBuf = sBuf.Substring(0, sBuf.Length - 1);

                Regex regex = new Regex(@"[\dA-Da-d]+"); // must contain a decimal or a letter A to D
                if (regex.IsMatch(sBuf))
                    if (!string.IsNullOrEmpty(sBuf))
                        if( !arg_lstNumbers.Contains(sBuf))
                            arg_lstNumbers.Add(sBuf);
            }
            sBuf = string.Empty;
            iBufLen = 0;
        }

    }
}
