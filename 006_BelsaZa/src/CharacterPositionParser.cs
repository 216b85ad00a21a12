/*
 * Reads one character variation's screen position from a text asset. The asset is made of sections
 * that open with "[" plus base name plus variation plus "]" and close with the same tag prefixed
 * by END_. The position comes from the POINTX = and POINTY = values between those tags, and the
 * asset's lines are split once and cached. A missing file, section, end tag or value gives the
 * default (750, 768), and variations containing "Back" are mirrored horizontally.
 */
using System.Collections.Generic;
using System.Linq;
using Dialog;
using UnityEngine;

public class CharacterPositionParser : SafeAsset<TextAsset>
{
    private const float DEFAULT_POSITION_X = 750.0f;
    private const float DEFAULT_POSITION_Y = 768.0f;

    private const string X_TAG = "POINTX = ";
    private const string Y_TAG = "POINTY = ";
    private const string END_TAG = "END_";

    private string baseCharacterName;
    private List<string> lines;

    public CharacterPositionParser(string assetPath) : base(assetPath)
    {
        // The full asset path, as passed in, becomes the base name inside the section tags.
        baseCharacterName = assetPath;
    }

    protected override TextAsset DefaultAsset()
    {
        return new TextAsset();
    }

    public Vector2 GetCharacterPosition(string characterVariation)
    {
        if (asset == null || asset.text == null || string.IsNullOrEmpty(asset.text))
        {
            Debug.LogWarning($"Character position file not found or is empty! Using default values.");
            return new Vector2(DEFAULT_POSITION_X, DEFAULT_POSITION_Y);
        }

        if (lines == null)
        {
            lines = asset.text.Split('\n').ToList();
        }

        var characterTag = $"[{baseCharacterName}{characterVariation}]";
        var characterEndTag = $"[{END_TAG}{baseCharacterName}{characterVariation}]";

        var posX = -1.0f;
        var posY = -1.0f;

        // The first line containing each tag is used; if the end tag comes before the opening tag,
        // the loop below runs zero times and the default is returned.
        var openingCharIndex = lines.FindIndex(s => s.Contains(characterTag));
        var closingCharIndex = lines.FindIndex(s => s.Contains(characterEndTag));

        if (openingCharIndex < 0)
        {
            Debug.LogWarning($"Character position file did not contain the {characterVariation} variation! Using default values.");
            return new Vector2(DEFAULT_POSITION_X, DEFAULT_POSITION_Y);
        }

        if (closingCharIndex < 0)
        {
            Debug.LogWarning($"Character position file did not have an ending tag matching the opening tag for this variation! Using default values.");
            return new Vector2(DEFAULT_POSITION_X, DEFAULT_POSITION_Y);
        }

        for (var i = openingCharIndex; i < closingCharIndex; i++)
        {
            if (lines[i].Contains(X_TAG))
            {
                // A later matching line overwrites an earlier one, and text that fails to parse
                // sets the value to 0, which passes the negative check below.
                float.TryParse(lines[i].Substring(lines[i].IndexOf(X_TAG) + X_TAG.Length), out posX);
            }

            if (lines[i].Contains(Y_TAG))
            {
                float.TryParse(lines[i].Substring(lines[i].IndexOf(Y_TAG) + Y_TAG.Length), out posY);
            }
        }

        // -1 marks a value that was never found, so negative coordinates written in the file also
        // fall back to the default.
        if (posX < 0 || posY < 0)
        {
            Debug.LogWarning($"One of the position tags was missing from between the chracter tags! Using default values.");
            return new Vector2(DEFAULT_POSITION_X, DEFAULT_POSITION_Y);
        }

        if (characterVariation.Contains("Back"))
        {
            // Mirrors around 2730, for example POINTX = 700 becomes 2030.
            posX = 2730f - posX;
        }

        return new Vector2(posX, posY);
    }
}
