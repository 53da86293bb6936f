/*
 * Custom TextMeshPro input validators: each takes one typed character and returns it when
 * accepted, or (char)0 when rejected. TMP_DigitValidator accepts digits only.
 * TMP_PhoneNumberValidator also accepts digits only, but rebuilds the text into a "(000) 000-0000"
 * mask. It adds the brackets, space and dash based on the current text length and then sets the
 * caret.
 */
using UnityEngine;
using TMPro;

namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')// Digits are allowed
            {
                // Adds the digit at the end of the text, whatever pos was, then moves the caret
                // one place.
                text += ch;
                pos += 1;
                return ch;
            }

            return (char)0; // The function returns an empty character to signify input did not match validation
        }
    }

    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            if (ch < '0' || ch > '9')// Digits are allowed
                return (char)0;// The function returns an empty character to signify input did not match validation


            int length = text.Length;

            // Only the case equal to the current length edits text, but every case up to it sets
            // pos, so pos ends with that case's value. Typing 5 into "(55" (length 3) gives "(555)
            // " with pos 6.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == length) text = string.Concat("(", ch);
                        pos = 2;
                        break;
                    case 1:
                        if (i == length) text = string.Concat(text, ch);
                        pos = 2;
                        break;
                    case 2:
                        if (i == length) text = string.Concat(text, ch);
                        pos = 3;
                        break;
                    case 3:
                        if (i == length) text = string.Concat(text, ch, ") ");
                        pos = 6;
                        break;
                    // Cases 1, 4, 5 and 9 handle text left after a separator was deleted: "(555"
                    // plus 1 becomes "(555) 1".
                    case 4:
                        if (i == length) text = string.Concat(text, ") ", ch);
                        pos = 7;
                        break;
                    case 5:
                        if (i == length) text = string.Concat(text, " ", ch);
                        pos = 7;
                        break;
                    case 6:
                        if (i == length) text = string.Concat(text, ch);
                        pos = 7;
                        break;
                    case 7:
                        if (i == length) text = string.Concat(text, ch);
                        pos = 8;
                        break;
                    case 8:
                        if (i == length) text = string.Concat(text, ch, "-");
                        pos = 10;
                        break;
                    case 9:
                        if (i == length) text = string.Concat(text, "-", ch);
                        pos = 11;
                        break;
                    case 10:
                        if (i == length) text = string.Concat(text, ch);
                        pos = 11;
                        break;
                    case 11:
                        if (i == length) text = string.Concat(text, ch);
                        pos = 12;
                        break;
                    case 12:
                        if (i == length) text = string.Concat(text, ch);
                        pos = 13;
                        break;
                    // From length 14 on, no case edits text, pos keeps 14, and the digit is still
                    // returned.
                    case 13:
                        if (i == length) text = string.Concat(text, ch);
                        pos = 14;
                        break;
                }
            }

            return ch;
        }
    }
}
