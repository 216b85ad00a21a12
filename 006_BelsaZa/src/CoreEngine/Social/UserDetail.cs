/*
 * Holds one user's profile data from a social network and exposes it through plain get/set
 * properties. Fields start as empty strings, with Currency USD, Locale en_US and GameCenter as the
 * network. The full constructor overwrites the profile fields and network but keeps the Currency
 * and Locale defaults. Profile images come from the owning network implementation's cache through
 * PictureCache.
 */
using UnityEngine;
using CoreEngine;
using CoreEngine.UI;
using CoreEngine.Loader;
namespace CoreEngine.Social
{
    public class UserDetail
    {
        /// <summary>
        /// Set by neither constructor; it must be assigned before PictureCache is read, since that
        /// property dereferences it.
        /// </summary>
        public ISocialNetwork mNetworkImpl;

        private string mUserId = string.Empty;
        private string mFirstName = string.Empty;
        private string mLastName = string.Empty;
        private string mGender = string.Empty;
        private string mBirthday = string.Empty;
        private string mPictureUrl = string.Empty;
        private bool mPictureLoaded = false;
        private bool mIsSilhouhette = false;
        /// <summary>
        /// Defaults kept by both constructors; only the setters change them.
        /// </summary>
        private string mCurrency = "USD";
        private string mLocale = "en_US";
        private SocialNetwork mNetwork = SocialNetwork.GameCenter;

        public UserDetail()
        {
            mUserId = string.Empty;;
            mFirstName = string.Empty;;
            mLastName = string.Empty;;
            mGender = string.Empty;;
            mBirthday = string.Empty;;
            mPictureUrl = string.Empty;;
            mIsSilhouhette = false;
            mNetwork = SocialNetwork.GameCenter;
        }

        /// <summary>
        /// Stores each argument as given, including null strings; isSilhouette is exposed through
        /// the IsSilhouhette property.
        /// </summary>
        public UserDetail(string userId, string firstname, string lastname, string gender, string birthday, string pictureUrl, bool isSilhouette, SocialNetwork network)
        {
            mUserId = userId;
            mFirstName = firstname;;
            mLastName = lastname;;
            mGender = gender;;
            mBirthday = birthday;;
            mPictureUrl = pictureUrl;;
            mIsSilhouhette = isSilhouette;
            mNetwork = network;
        }

        public string UserId{ get{return mUserId;} set{mUserId= value;}}
        public string FirstName{ get{return mFirstName;} set{mFirstName= value;}}
        public string LastName{ get{return mLastName;} set{mLastName= value;}}
        public string Gender{ get{return mGender;} set{mGender= value;}}
        public string Birthday{ get{return mBirthday;} set{mBirthday= value;}}
        public string PictureUrl{ get{return mPictureUrl;} set{mPictureUrl= value;} }
        public bool PictureLoaded { get { return mPictureLoaded; } }
        public bool IsSilhouhette {get {return mIsSilhouhette;} set { mIsSilhouhette = value;}}
        public string Currency {get {return mCurrency;} set { mCurrency = value;}}
        public string Locale {get {return mLocale;} set { mLocale = value;}}
        public SocialNetwork Network {get {return mNetwork;} set { mNetwork = value;}}

        /// <summary>
        /// Reads the implementation's cache on every access, so a cache replaced through
        /// SocialController.SetProfileImageCache shows up here without updating this user.
        /// </summary>
        public AbstractCache<ImageLoaderElement> PictureCache{
            get{
                return mNetworkImpl.ProfileImageCache;
            }
        }
    }
}
