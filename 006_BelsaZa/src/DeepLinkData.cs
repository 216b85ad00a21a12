/*
 * Holds one pending deep-link target in a persistent scene singleton and decides whether the
 * player may be sent there. The static properties read through to the instance when one exists and
 * otherwise return null, false or OK. Their setters always go through Instance. The case is stored
 * as an MD5 hex hash of a bundle name, and CaseName gets the name back by hashing every known
 * bundle key until one matches. MayReachTarget keeps the result of CheckTargetReachability in
 * LastError, so the checks run again only after LastError is set back to Unknown, for example by
 * Clear(true).
 */
using UnityEngine;
using CoreEngine;
using CoreEngine.BundleManager;
using Taldavex;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using System.Text;
using SaveData;
using SaveData.Custom;

public class DeepLinkData : PersistentSceneSingleton<DeepLinkData>
{
	#region Property
    public static string CaseHash {
		get { return (HasInstance) ? Instance.mCaseHash : null; }
		set { Instance.mCaseHash = value; }
	}
	
    public static string TargetName {
		get { return (HasInstance) ? Instance.mTargetName : null; }
		set { Instance.mTargetName = value; }
	}
	
    public static string StringTargetType {
		get { return (HasInstance) ? Instance.mStringTargetType : null; }
		set { Instance.mStringTargetType = value; }
	}

    /// <summary>
    /// Without an instance this reports OK, so MayReachTarget then returns true without running any
    /// check.
    /// </summary>
    public static FailureEnum LastError {
        get { return (HasInstance) ? Instance.mLastError : FailureEnum.OK; }
		set { Instance.mLastError = value; }
	}

    public static bool HasBranchTrigger {
		get { return (HasInstance) ? Instance.mHasBranchTrigger : false; }
		set { Instance.mHasBranchTrigger = value; }
	}

    /// <summary>
    /// Runs a linear scan that hashes each KnownBundles key. It returns null when no case hash is
    /// set or no key matches. Setting a null or empty name stores an empty hash.
    /// </summary>
    public static string CaseName {
		get {
			if (string.IsNullOrEmpty(CaseHash))
				return null;
			
			foreach (KeyValuePair<string, IDownload> bundle in DownloadManager.KnownBundles)
			{
				if (GetHash(bundle.Key) == CaseHash )
                    return bundle.Key;
			}
			
			return null;
		}

		set { CaseHash = GetHash(value); }
	}

    /// <summary>
    /// A null, empty or unrecognised string makes Enum.Parse throw, and the catch turns that into
    /// Unknown. Numeric strings also parse, so "2" gives Challenge.
    /// </summary>
    public static TargetTypeEnum TargetType {
		get {
            try
            {
                return (TargetTypeEnum)Enum.Parse(typeof(TargetTypeEnum), StringTargetType);
            }
            catch
            {
                return TargetTypeEnum.Unknown;
            }
		}
		
		set { StringTargetType = value.ToString(); }
	}

    public static bool MayReachTarget
    {
        get
        {
            // Unknown serves as the "not yet checked" marker, so the first read computes the
            // result and later reads reuse it.
            if (LastError == FailureEnum.Unknown)
                LastError = CheckTargetReachability();
            return (LastError == FailureEnum.OK);
        }
    }
	#endregion

	#region Public Methods
    public static bool CheckFacebookConnection()
    {
        if (!TaldavexSingleton.Context.IsFacebook)
        {
            LastError = FailureEnum.NoFacebook;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Hashes the UTF-8 bytes with MD5 and writes each of the 16 bytes as two lowercase hex digits,
    /// which gives 32 characters. Empty input gives an empty string, and CaseName treats that as
    /// having no case.
    /// </summary>
    public static string GetHash( string s )
	{
		if( string.IsNullOrEmpty(s) )
			return string.Empty;
		
		using (MD5 md5Hasher = MD5.Create())
		{
    		byte[] data = md5Hasher.ComputeHash( Encoding.UTF8.GetBytes(s) );
			StringBuilder sBuilder = new StringBuilder(32);
			for ( int i = 0; i < data.Length; i++ )
			{
    			sBuilder.Append( data[i].ToString("x2"));
    		}
			
			return sBuilder.ToString();
		}
	}
	
    /// <summary>
    /// The error is kept unless clearError is true, so a cached reachability result outlives
    /// Clear(false).
    /// </summary>
    public static void Clear(bool clearError = false)
	{
		CaseHash = string.Empty;
		TargetName = string.Empty;
        TargetType = TargetTypeEnum.Unknown;
        if (clearError)
            LastError = FailureEnum.Unknown;
	}

    public enum FailureEnum
    {
        OK=0,
        NoTarget = 1,
        IncompleteFTUE = 2,
        NoFacebook = 3,
        NeedProgress = 4,
        NoEnergy = 5,
        InvalidData = 6,
        Unknown = 7
    }
	
    public enum TargetTypeEnum
    {
		Unknown=0,
		HO = 1,
		Challenge = 2
	}
	#endregion

	#region Fields
	/// <summary>
	/// Only these three target fields are serialized. mLastError starts as Unknown, so the first
	/// MayReachTarget read runs the checks.
	/// </summary>
	[SerializeField]
    private string mCaseHash;
    [SerializeField]
    private string mTargetName;
    [SerializeField]
    private string mStringTargetType;
    private bool mHasBranchTrigger;
    private FailureEnum mLastError = FailureEnum.Unknown;
	#endregion Fields

	#region Private Methods
	/// <summary>
	/// The checks run in this order: the type is known, FTUE 2 is complete, and the name is
	/// non-empty. A Challenge then passes at once. An HO also needs a played entry with a nonzero
	/// TotalScore and a case name that resolves.
	/// </summary>
	private static FailureEnum CheckTargetReachability()
	{
        if (TargetType == TargetTypeEnum.Unknown)
            return FailureEnum.NoTarget;

        if (!FTUEUtils.IsFtue2Completed)
            return FailureEnum.IncompleteFTUE;

		// The name is lowercased before the PlayedHOs lookup, so "HO_Street" is looked up as
		// "ho_street".
		string targetName = TargetName.ToLowerInvariant();
        if (string.IsNullOrEmpty(targetName))
            return FailureEnum.InvalidData;
		
        if ( TargetType == TargetTypeEnum.Challenge )
        {
			return FailureEnum.OK;
        }

        if (TargetType == TargetTypeEnum.HO)
        {
            UserData currentUserData = TaldavexSingleton.Context.CurrentUser.Get();
            if (!currentUserData.PlayedHOs.ContainsKey(targetName))
                return FailureEnum.NeedProgress;

            HiddenObjectData hoData = currentUserData.PlayedHOs[targetName] as HiddenObjectData;
            if ((hoData == null) || (hoData.TotalScore.Value == 0))
                return FailureEnum.NeedProgress;

            string currentCaseName = CaseName;
            if (string.IsNullOrEmpty(currentCaseName))
                return FailureEnum.InvalidData;

            return FailureEnum.OK;
        }

        // This is reached only when TargetType holds a value outside its named members, for
        // example one parsed from "5". Returning Unknown makes the next MayReachTarget read check
        // again.
        return FailureEnum.Unknown;
	}
	
	public static string GetDeeplinkString ( string targetType, string targetName, string bundleName )
	{
        return string.Empty;
	}
	#endregion
}
