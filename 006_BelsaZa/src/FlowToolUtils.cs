using UnityEngine;

public class FlowToolUtils
{
	private const string ExtLanguageFile =	"language.txt";
    /// <summary>
    /// Unused here. The case name comes from mCaseName's initializer.
    /// </summary>
    private const string DefaultCaseName =  "Case_Beauchemin_Voodoo";

    private static bool mIsFlowTool = false;
    private static bool mNoLocale = false;

    #region static methods/properties
    // Flow tool only
    private static string mCaseName = "Case_Beauchemin_Voodoo";
    private static string mCommandLineFilePath = string.Empty;
    private static string mBundleName = string.Empty;

    /// <summary>
    /// Gets the name of the case to laod for Flow tool.
    /// </summary>
    /// <value>The name of the case.</value>
    static public string CaseName
    {
        get
        {
            return (mCaseName);
        }
    }

    static public string BundleName
    {
        get 
        { 
            return mBundleName; 
        }
    }

    /// <summary>
    /// Gets the command line file path for Flow tool.
    /// </summary>
    /// <value>The command line file path.</value>
    static public string CommandLineFilePath
    {
        get
        {
        	return (mCommandLineFilePath);
        }
    }

    static public bool IsFlowTool
    {
        get
        {
            return mIsFlowTool;
        }
        set
        {
            Debug.Log("Setting IsFlowTool: "+value);
            mIsFlowTool = value;
        }
    }
    
    static public bool TestFlowTool
    {
        get 
        {
            // Always false.
            return false;
        }
    }

    static public bool NoLocale
    {
        get
        {
            return mNoLocale;
        }
        set
        {
            mNoLocale = value;
        }
    }

    /// <summary>
    /// Only reports the current flag and changes no mode.
    /// </summary>
    static public bool AutoSetMode()
    {
        return mIsFlowTool;
    }
    #endregion
}
