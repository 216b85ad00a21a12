using System;
using System.Collections.Generic;
using CoreEngine.BundleManager;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>
	/// The parts of the view prefabs that a stand-in bundle can't carry: a view loaded from a
	/// downloaded bundle (a blank object with its view component) gets the child objects its
	/// serialized fields point at, as the prefab holds them, and the loading view its state graph.
	/// Scene object next to the bundle loader, asked before it.
	/// </summary>
	public class ViewPrefabs : MonoBehaviour, IAssetLoaderHandler
	{
		static readonly Dictionary<string, Action<GameObject>> sContents = new Dictionary<string, Action<GameObject>>
		{
			{ "MainMenuView", view =>
				{
					Component menu = view.GetComponent("MainMenuView");
					BootScenes.Set(menu, "mFacebookButton", BootScenes.Child(view, "FacebookButton"));
					GameObject play = BootScenes.Child(view, "PlayButton");
					BootScenes.Child(play, "Label").AddComponent<UnityEngine.UI.Text>();
					BootScenes.Set(menu, "mPlayButton", play.AddComponent<Animator>());
					BootScenes.Set(menu, "mOSShareButton", BootScenes.Child(view, "OSShareButton"));
				}
			},
			{ "GenericMessageView", view =>
				{
					Component popup = view.GetComponent("GenericMessageView");
					BootScenes.Set(popup, "mPictureField", BootScenes.Child(view, "Picture").AddComponent<UnityEngine.UI.Image>());
					BootScenes.Set(popup, "mTitleField", BootScenes.Child(view, "Title").AddComponent<UnityEngine.UI.Text>());
					BootScenes.Set(popup, "mMessageField", BootScenes.Child(view, "Message").AddComponent<UnityEngine.UI.Text>());
				}
			},
			{ "LoadingView", view =>
				{
					view.AddComponent<PlayMakerFSM>();
					BootScenes.Set(view.GetComponent("LoadingView"), "mLoadingTipText", BootScenes.Child(view, "LoadingTip").AddComponent<UnityEngine.UI.Text>());
					view.AddComponent<LoadingGraph>();
				}
			},
		};

		/// <summary>
		/// The loading view's state graph (prefab data): at its start it opens the screen of the next
		/// loading type; once that screen is up ("OnFinishLoading") the view is ready; once the view
		/// has closed, it closes that screen.
		/// </summary>
		internal class LoadingGraph : MonoBehaviour
		{
			public void Start()
			{
				BelsaZa.LoadingView view = GetComponent<BelsaZa.LoadingView>();
				view.OnCloseComplete += view.Destroy;
				view.InstanciatePH();
			}

			internal static void EventSent(PlayMakerFSM fsm, string eventName)
			{
				if (eventName == "OnFinishLoading" && fsm.GetComponent<LoadingGraph>() != null)
				{
					fsm.GetComponent<BelsaZa.LoadingView>().OnReady();
				}
			}
		}

		readonly HashSet<Object> mFilled = new HashSet<Object>();

		public int Priority { get { return 1; } }

		public void OnEnable() { AssetLoader.RegisterAssetLoaderHandler(this); }

		public void OnDisable() { AssetLoader.UnregisterAssetLoaderHandler(this); }

		public bool TryLoadAsset<T>(string assetName, out T asset) where T : Object
		{
			asset = null;
			Action<GameObject> fill;
			if (!sContents.TryGetValue(assetName, out fill) || !GetComponent<DownlodAssetLoader>().TryLoadAsset(assetName, out asset))
			{
				return false;
			}
			GameObject go = asset as GameObject;
			if (go != null && mFilled.Add(go))
			{
				fill(go);
			}
			return true;
		}

		public bool TryInstantiateAsset<T>(string assetName, out T asset) where T : Object
		{
			T prefab;
			asset = TryLoadAsset(assetName, out prefab) ? Instantiate(prefab) : null;
			return asset != null;
		}

		public bool TryLoadAssetAsync<T>(string assetName, out AsyncResourceRequest assetRequest) where T : Object
		{
			T asset;
			assetRequest = TryLoadAsset(assetName, out asset) ? new Loaded(asset) : null;
			return assetRequest != null;
		}

		class Loaded : AsyncResourceRequest
		{
			readonly Object mAsset;
			public Loaded(Object asset) { mAsset = asset; }
			public override Object Asset { get { return mAsset; } }
			public override bool IsDone { get { return true; } }
			public override float Progress { get { return 1f; } }
			public override int Priority { get; set; }
		}
	}
}
