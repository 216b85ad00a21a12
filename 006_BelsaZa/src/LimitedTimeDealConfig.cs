/*
 * Turns two configured UTC date strings into local DateTime bounds during Init and reports the
 * deal as available while TaldavexSingleton.CurrentTime lies in the half-open window from start to
 * end. Deal looks up the ConversionDeal item stored under mDealId. Until Init runs, both bounds
 * stay at DateTime.MinValue, so IsAvailable returns false.
 */
using UnityEngine;
using System;
using System.Globalization;

public sealed class LimitedTimeDealConfig : SwrveConfig
{
    #region members
    const string DateFormat = "yyyy/MM/dd HH:mm:ss";

    #region members

    [SwrveResource("DealId")]
    [SerializeField]
    string mDealId;
    [SwrveResource("StartDate_UTC_" + DateFormat)]
    [SerializeField]
    public string mStartDateStr = "2015/10/28 08:00:00";
    DateTime mStartDate;
    [SwrveResource("EndDate_UTC_" + DateFormat)]
    [SerializeField]
    public string mEndDateStr = "2015/10/31 08:00:00";
    DateTime mEndDate;

    #endregion

    #region getters / setters

    public DateTime StartDate
    {
        get { return mStartDate; }
    }
    public DateTime EndDate
    {
        get { return mEndDate; }
    }

    public ConversionDeal.DealItem Deal
    {
        get { return (ConversionDeal.DealItem)SwrveConfig.Get<ConversionDeal>().GetInstance(mDealId); }
    }

    public bool IsAvailable
    {
        get
        {
            DateTime currentDate = TaldavexSingleton.CurrentTime;
            // Start is inclusive and end is exclusive, so with the defaults the instant 2015/10/31
            // 08:00:00 UTC is already outside the window.
            return mStartDate <= currentDate && currentDate < mEndDate;
        }
    }
    #endregion

    #endregion

    #region methods
    public override void Init()
    {
        base.Init();
        InitDates();
    }
    void InitDates()
    {
        // ParseExact leaves the Kind unspecified, which ToLocalTime treats as UTC. A string that
        // does not match DateFormat throws FormatException.
        mStartDate = DateTime.ParseExact(mStartDateStr, DateFormat, CultureInfo.InvariantCulture).ToLocalTime();
        mEndDate = DateTime.ParseExact(mEndDateStr, DateFormat, CultureInfo.InvariantCulture).ToLocalTime();
    }

    #endregion

}
