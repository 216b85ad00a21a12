using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using ArticyEngine;
using ArticyEngine.Structures;



/// <summary>
/// Dialog tool script.
/// </summary>
public class DialogToolScript : MonoBehaviour
{
    /// <summary>
    /// Dialog fragment last input (left or right).
    /// </summary>
    private enum LastInput
    {
        Left,
        Right
    }

    // Keys frequently used

    /// <summary>
    /// Dexter character.
    /// </summary>
    private const string DexterCharacter1 = "Ntt_51C69B09";
    private const string DexterCharacter2 = "Ntt_A2B852AB";

    /// <summary>
    /// Number of dialogs to loaded when using the jump arrows.
    /// </summary>
    private const int JumpDialogStep = 10;
    private const string DefaultCaseName = "FTUE_1";
    private const string DefaultLanguageName = "fr";

    /// <summary>
    /// Dialog bubble text element.
    /// </summary>
    [SerializeField]
    private Text mDialogBubble;

    /// <summary>
    /// Localization key of the dialog bubble.
    /// </summary>
    [SerializeField]
    private Text mDialogBubbleRef;

    /// <summary>
    /// Phone call text element.
    /// </summary>
    [SerializeField]
    private Text mPhoneCall;

    /// <summary>
    /// Localization key of the phone call.
    /// </summary>
    [SerializeField]
    private Text mPhoneCallRef;

    /// <summary>
    /// Received phone call text element.
    /// </summary>
    [SerializeField]
    private Text mReceivedPhoneCall;

    /// <summary>
    /// Localization key of the received phone call.
    /// </summary>
    [SerializeField]
    private Text mReceivedPhoneCallRef;

    /// <summary>
    /// Text bubble text element.
    /// </summary>
    [SerializeField]
    private Text mTextoBubble;

    /// <summary>
    /// Localization key of the text bubble.
    /// </summary>
    [SerializeField]
    private Text mTextoBubbleRef;

    /// <summary>
    /// Received text bubble text element.
    /// </summary>
    [SerializeField]
    private Text mReceivedTextoBubble;

    /// <summary>
    /// Localization key of the received text bubble.
    /// </summary>
    [SerializeField]
    private Text mReceivedTextoBubbleRef;

    /// <summary>
    /// Vignette 1 text element.
    /// </summary>
    [SerializeField]
    private Text mVignette1;

    /// <summary>
    /// Vignette 2 text element.
    /// </summary>
    [SerializeField]
    private Text mVignette2;

    /// <summary>
    /// Dialog name text element.
    /// </summary>
    [SerializeField]
    private Text mDialogName;

    /// <summary>
    /// Dialog fragment size.
    /// </summary>
    private int mDialogFragmentSize;

    /// <summary>
    /// Dialog size.
    /// </summary>
    private int mDialogSize;

    /// <summary>
    /// Dialog total index.
    /// </summary>
    private int mDialogIndex;

    /// <summary>
    /// Dialog fragment.
    /// </summary>
    private int mDialogFragmentIndex;

    /// <summary>
    /// Last fragment (left or right).
    /// </summary>
    private LastInput mLastInput = LastInput.Right;

    /// <summary>
    /// Case name.
    /// </summary>
    private string mCaseName;

    /// <summary>
    /// Language name.
    /// </summary>
    private string mLanguageName;

    /// <summary>
    /// TXT file path.
    /// </summary>
    private string mTXTFile;

    /// <summary>
    /// XML file path.
    /// </summary>
    private string mXMLFile;

    /// <summary>
    /// Content of the TXT file.
    /// </summary>
    private String mTraductionContent;

    /// <summary>
    /// Sentence displayed for the dialog fragment.
    /// </summary>
    private string mDialogSentence;

    /// <summary>
    /// XML File path.
    /// </summary>
    private string mPath;

    /// <summary>
    /// Array containing localization donne in the TXT file.
    /// </summary>
    private String[] mTraductionArray;

    /// <summary>
    /// Called before the first frame.
    /// </summary>
    private void Start()
    {
        // mTXTFile is never assigned in the code shown, so this check sees a null path unless it
        // is set elsewhere. When the file is missing, mTraductionArray stays null and every later
        // lookup throws inside WriteDialog's try block.
        if (File.Exists(mTXTFile))
        {
            mTraductionContent = File.ReadAllText(mTXTFile);
            // One entry per line. A "\r\n" file keeps a trailing '\r' on each translated sentence.
            mTraductionArray = mTraductionContent.Split('\n');
        }
        else
        {
            Debug.LogError("ERROR FILE NOT FOUND at path " + mTXTFile);
        }

        // Indices start at zero here. The values saved to PlayerPrefs by ApplyChanges are never
        // read back in this class.
        WriteDialog();
    }

    /// <summary>
    /// Search the match in the traduction file according to given key.
    /// </summary>
    /// <returns>The matching localized text.</returns>
    /// <param name="dialogTechnicalName">The localization key.</param>
    private string SearchTraduction(string dialogTechnicalName)
    {
        // Linear scan that stops at the first matching key. When nothing matches, an empty
        // string is returned.
        bool endSearch = false;
        mDialogSentence = string.Empty;
        for (int s = 0; s < mTraductionArray.Length && !endSearch; s++)
        {
            // The key is the text before the first '=' minus its last character, the space in "key
            // = value". A line with no '=' yields an empty key and never matches, and an empty
            // line is skipped.
            if (mTraductionArray[s].Split('=')[0].Length > 0 && dialogTechnicalName == mTraductionArray[s].Split('=')[0].Substring(0, mTraductionArray[s].Split('=')[0].Length - 1))
            {
                // Takes the second piece after splitting on " = ". The Substring spans the whole
                // piece, so it returns it unchanged. A value containing " = " is cut at that
                // point.
                mDialogSentence = 
                    mTraductionArray[s].Split(new string[] { " = " }, StringSplitOptions.None)[1].Substring(0, mTraductionArray[s].Split(new string[] { " = " }, StringSplitOptions.None)[1].Length);
                endSearch = true;
            }
        }

        return mDialogSentence;
    }

    /// <summary>
    /// Clear all the text elements text.
    /// </summary>
    private void ClearText()
    {
        mTextoBubble.text = string.Empty;
        mReceivedTextoBubble.text = string.Empty;
        mPhoneCall.text = string.Empty;
        mReceivedPhoneCall.text = string.Empty;
        mDialogBubble.text = string.Empty;
        mTextoBubbleRef.text = string.Empty;
        mReceivedTextoBubbleRef.text = string.Empty;
        mPhoneCallRef.text = string.Empty;
        mReceivedPhoneCallRef.text = string.Empty;
        mDialogBubbleRef.text = string.Empty;
    }

    /// <summary>
    /// Write the dialog according to the current dialog to load, the dialog index and the dialog fragment index.
    /// </summary>
    private void WriteDialog()
    {
        ClearText();

        // Recomputed on every redraw, so the dialog count follows whatever the wrapper currently
        // reports.
        mDialogSize = ArticyWrapper.GetFragmentsOfType<Dialogue>().Count;
        try
        {
            // An index past the end throws here. The exception is logged and the previous texts
            // stay cleared.
            mDialogFragmentSize = ArticyWrapper.GetDialogContents(ArticyWrapper.GetFragmentsOfType<Dialogue>()[mDialogIndex], false).Count;
            ArticyEngine.IArticySubDialog dialogFragment = ArticyWrapper.GetDialogContents(ArticyWrapper.GetFragmentsOfType<Dialogue>()[mDialogIndex], false)[mDialogFragmentIndex];
            mDialogName.text = ArticyWrapper.GetFragmentsOfType<Dialogue>()[mDialogIndex].Name + "\nDialogue " + (mDialogIndex + 1) + "/" + mDialogSize 
                + "\nFragment " +
                (mDialogFragmentIndex + 1) + "/" + mDialogFragmentSize;

            // Lines spoken by either DexterCharacter entity go to the sent bubble. Any other
            // speaker goes to the received bubble below.
            if (dialogFragment is TextoDialogueFragment && (dialogFragment.GetSpeakerTechnicalName() == DexterCharacter1 || dialogFragment.GetSpeakerTechnicalName() == DexterCharacter2))
            {
                mTextoBubble.text = SearchTraduction(dialogFragment.TechnicalName);
                mTextoBubbleRef.text = dialogFragment.TechnicalName;
            }
            else
                if (dialogFragment is TextoDialogueFragment)
            {
                mReceivedTextoBubble.text = SearchTraduction(dialogFragment.TechnicalName);
                mReceivedTextoBubbleRef.text = dialogFragment.TechnicalName;
            }
            else if (dialogFragment is PhoneCallDialogueFragment && (dialogFragment.GetSpeakerTechnicalName() == DexterCharacter1 || dialogFragment.GetSpeakerTechnicalName() == DexterCharacter2))
            {
                mPhoneCall.text = SearchTraduction(dialogFragment.TechnicalName);
                mPhoneCallRef.text = dialogFragment.TechnicalName;
            }
            else if (dialogFragment is PhoneCallDialogueFragment)
            {
                mReceivedPhoneCall.text = SearchTraduction(dialogFragment.TechnicalName);
                mReceivedPhoneCallRef.text = dialogFragment.TechnicalName;
            }
            else if (dialogFragment is DialogueFragment || dialogFragment is SubDialogBackDialogueFragment || dialogFragment is SubDialogDialogueFragment || dialogFragment is DialogueFragment)
            {
                mDialogBubble.text = SearchTraduction(dialogFragment.TechnicalName);
                mDialogBubbleRef.text = dialogFragment.TechnicalName;
            }
            else if (dialogFragment is KillAnimDialogueFragment || dialogFragment is KillZoomOutDialogueFragment)
            {
                // Kill fragments carry no text, so the cursor moves on in the last direction and
                // redraws. There is no lower-bound guard, so stepping left from index 0 gives -1
                // and throws on the recursive draw.
                if (mDialogFragmentIndex < mDialogFragmentSize - 1 || mLastInput == LastInput.Left)
                {
                    if (mLastInput == LastInput.Left)
                        mDialogFragmentIndex--;
                    else if (mLastInput == LastInput.Right)
                        mDialogFragmentIndex++;
                    // The recursive call's finally runs Shutdown before this frame's own finally runs
                    // it again.
                    WriteDialog();
                    return;
                }
            }

            // Vignette keys are the fragment key plus ".VignetteName1" or ".VignetteName2". German
            // text has "-@@" swapped for a space.
            if (dialogFragment.VignetteName1 != null)
            {
                mVignette1.text = SearchTraduction(dialogFragment.TechnicalName + ".VignetteName1");
                if(mLanguageName == "de")
                {
                    mVignette1.text = mVignette1.text.Replace("-@@", " ");
                }
            }
            else
            {
                mVignette1.text = string.Empty;
            }

            if (dialogFragment.VignetteName2 != null)
            {
                mVignette2.text = SearchTraduction(dialogFragment.TechnicalName + ".VignetteName2");
                if (mLanguageName == "de")
                {
                    mVignette2.text = mVignette2.text.Replace("-@@", " ");
                }

            }
            else
            {
                mVignette2.text = string.Empty;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        finally
        {
            // Runs after every draw, including the recursive ones and the failed ones.
            ArticyWrapper.Shutdown();
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            PreviousDialogFragment();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            NextDialogFragment();
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            NextDialog(1);
        }
        else if (Input.GetKeyDown(KeyCode.PageUp))
        {
            NextDialog(JumpDialogStep);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            PreviousDialog(1);
        }
        else if (Input.GetKeyDown(KeyCode.PageDown))
        {
            PreviousDialog(JumpDialogStep);
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            ApplyChanges();
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuitTool();
        }
    }
    /// <summary>
    /// UI button callback.
    /// Change the dialog fragment.
    /// </summary>
    public void PreviousDialogFragment()
    {
        if (mDialogFragmentIndex > 0)
        {
            mDialogFragmentIndex--;
            mLastInput = LastInput.Left;
            WriteDialog();
        }
    }

    /// <summary>
    /// UI button callback.
    /// Change the dialog fragment.
    /// </summary>
    public void NextDialogFragment()
    {
        if (mDialogFragmentIndex < mDialogFragmentSize - 1)
        {
            mDialogFragmentIndex++;
            mLastInput = LastInput.Right;
            WriteDialog();
        }
    }

    /// <summary>
    /// UI button callback.
    /// Change the dialog.
    /// </summary>
    /// <param name="step">Jump size.</param>
    public void NextDialog(int step)
    {
        // Moves only while the jump stays inside the list. A blocked PageUp clamps to the last
        // dialog and resets the fragment index. A blocked single step does nothing.
        if (mDialogIndex < mDialogSize - step)
        {
            mDialogIndex += step;
            mDialogFragmentIndex = 0;
            WriteDialog();
        }
        else if (step == JumpDialogStep)
        {
            mDialogIndex = mDialogSize - 1;
            mDialogFragmentIndex = 0;
            WriteDialog();
        }
    }

    /// <summary>
    /// UI button callback.
    /// Change the dialog.
    /// </summary>
    /// <param name="step">Jump size.</param>
    public void PreviousDialog(int step)
    {
        // Moves only when mDialogIndex >= step. A blocked PageDown clamps to dialog 0 and
        // resets the fragment index.
        if (mDialogIndex > step - 1)
        {
            mDialogIndex -= step;
            mDialogFragmentIndex = 0;
            WriteDialog();
        }
        else if (step == JumpDialogStep)
        {
            mDialogIndex = 0;
            mDialogFragmentIndex = 0;
            WriteDialog();
        }
    }

    /// <summary>
    /// UI button callback.
    /// Apply new configuration.
    /// </summary>
    public void ApplyChanges()
    {
        // Stores the position and then reloads the current scene.
        PlayerPrefs.SetInt("mDialogFragment", mDialogFragmentIndex);
        PlayerPrefs.SetInt("mDialog", mDialogIndex);
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Quit the tool.
    /// </summary>
    public void QuitTool()
    {
        Application.Quit();
    }

    /// <summary>
    /// Callback called when the application stop.
    /// </summary>
    private void OnApplicationQuit()
    {
        // Clears the stored position, so a new session starts from the first dialog.
        PlayerPrefs.SetInt("mDialogFragment", 0);
        PlayerPrefs.SetInt("mDialog", 0);
    }
}
