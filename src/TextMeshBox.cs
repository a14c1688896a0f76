/*
 * Shows a string in a TextMesh and cuts it with an ellipsis once its measured width passes
 * fitInWidth. SetText stores the text, resets the retry state and measures at once. If the font
 * lacked a glyph, the measurement is repeated up to maxRetries times, and the delay doubles each
 * time.
 */
using UnityEngine;

public class TextMeshBox : MonoBehaviour
{
    public TextMesh display;

    public float fitInWidth = 10;

    string fullText;

    int retries;
    float retryDelay;

    int maxRetries = 3;

    float minRetryDelay = 0.5f;

    public void SetText(string text)
    {
        fullText = text;

        retries = 0;
        retryDelay = minRetryDelay;

        this.CancelInvoke(Retry);
        Refresh(display.font);
    }

    void Refresh(Font font)
    {
        bool exceeding = false;
        bool missingChar = false;

        float scale = transform.localScale.x;

        float checkWidth = 0;
        int i;
        for (i = 0; i < fullText.Length; i++)
        {
            char c = fullText[i];

            CharacterInfo ci;

            if (font.GetCharacterInfo(c, out ci, display.fontSize, display.fontStyle))
            {
                if (ci.advance <= 0)
                    missingChar = true;

                checkWidth += ci.advance * 0.1f * scale;

                if (checkWidth > fitInWidth)
                {
                    exceeding = true;
                    break;
                }
            }
            else
            {
                missingChar = true;
            }
        }

        if (exceeding)
        {
            char tester = '.';
            float testerWidth = 0;
            CharacterInfo ci;
            if (font.GetCharacterInfo(tester, out ci, display.fontSize, display.fontStyle))
            {
                testerWidth = (ci.advance * 2 + ci.glyphWidth) * 0.1f * scale;
            }

            // checkWidth already includes the overflowing character, so this test passes whenever
            // testerWidth is not negative, and the character before it is dropped too. With
            // fitInWidth 10 and characters 3 wide, the loop breaks at i = 3 with a width of 12, i
            // becomes 2, and two characters plus the dots remain.
            if (i > 0 && checkWidth + testerWidth > fitInWidth)
                i--;

            display.text = fullText.Substring(0, i) + "...";
        }
        else
        {
            display.text = fullText;
        }

        if (missingChar && retries < maxRetries)
        {
            
            // Retries follow after 0.5, 1 and 2 seconds, because Retry doubles the delay before it
            // measures again.
            this.Invoke(Retry, retryDelay);
        }
    }

    void Retry()
    {
        retries++;
        retryDelay *= 2;

        Refresh(display.font);
    }

    bool FontHasAllCharacters(Font font, string text)
    {
        bool hasAll = true;

        for (int i = 0; i < text.Length; i++)
        {
            if (!font.HasCharacter(text[i]))
            {
                hasAll = false;
                break;
            }
        }

        return hasAll;
    }

    string GetTag()
    {
        return "[" + typeof(TextMeshBox).Name + "] ";
    }
}
