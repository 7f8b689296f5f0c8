using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace garmetec
{
	/// <summary>
	/// Root of the activity chain: the main layout, the tab bar, the caption, the screen states and
	/// the back key. Every layer above shows or hides its own views in SetState.
	/// </summary>
	[Activity(Label = "Activity00Google")]
	public abstract class Activity00Google : Compatibility.Activity
	{
		public enum ActivityState { None, Loading, Liste, Details, Anbieter, Gallery, Maske, PinListe, PinDetails, AddPin, AddLocation }

		public enum TabAction { NOTHING, TOP4, LOCAL_BASED, TOP_DEAL, FAVORITEN, BENZIN, NEWS, SHOWPINS, KATEGORIEN, SUCHE, SETTINGS, ADD, ONLINE_SHOP, PROSPEKTE }

		/// <summary>
		/// Search radii in metres, one for each position of the radius sliders (maximum 19).
		/// </summary>
		public static readonly double[] RADIUSES = { 50, 100, 250, 500, 750, 850, 1000, 1500, 2000, 2500, 3000, 5000, 7500, 10000, 15000, 20000, 25000, 30000, 40000, 50000 };

		// Tab i of the tab bar: its action and its caption. Index 5 is the settings tab.
		private static readonly TabAction[] TAB_ACTIONS = { TabAction.LOCAL_BASED, TabAction.TOP_DEAL, TabAction.FAVORITEN, TabAction.BENZIN, TabAction.NEWS,
			TabAction.SETTINGS, TabAction.SHOWPINS, TabAction.KATEGORIEN, TabAction.SUCHE, TabAction.ADD };
		private static readonly string[] TAB_CAPTIONS = { "Angebote", "Top-Deal", "Favoriten", "Benzin", "News", "Einstellungen", "Pins", "Kategorien", "Suche", "Add" };
		private static readonly int[] TAB_IDS = { Resource.Id.Tab0, Resource.Id.Tab1, Resource.Id.Tab2, Resource.Id.Tab3, Resource.Id.Tab4,
			Resource.Id.Tab5, Resource.Id.Tab6, Resource.Id.Tab7, Resource.Id.Tab8, Resource.Id.Tab9 };

		private ActivityState mCurrentState = ActivityState.None;
		private TabAction mCurrentTabAction = TabAction.NOTHING;
		private ProgressDialog mProgressDialog;
		private Compatibility.ImageButton[] mTabs = new Compatibility.ImageButton[TAB_IDS.Length];
		private Compatibility.ImageButton mBtnBack;
		private Compatibility.MyTextView mMainCaption;

		public Bitmap mLoadingBitmap;
		public Bitmap mErrorBitmap;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.Main);
			MyPreferences.SetPreferences(this);

			mLoadingBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.img_laden);
			mErrorBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.img_error);

			mMainCaption = FindViewById<Compatibility.MyTextView>(Resource.Id.MainCaption);
			mBtnBack = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnBack);
			mBtnBack.Click += (o, e) => { BtnBackClick(); };
			for (int i = 0; i < TAB_IDS.Length; i++)
			{
				int lTab = i;
				mTabs[i] = FindViewById<Compatibility.ImageButton>(TAB_IDS[i]);
				mTabs[i].Click += (o, e) => { SetCurrentTab(lTab); };
			}
		}

		protected override void OnDestroy()
		{
			MyPreferences.PutString(MyConst.LABEL_LAST_CLOSE, DateTime.Now.ToString());
			base.OnDestroy();
		}

		public ActivityState CurrentState
		{
			get { return mCurrentState; }
		}

		public TabAction CurrentTabAction
		{
			get { return mCurrentTabAction; }
		}

		public virtual void SetState(ActivityState aState)
		{
			mCurrentState = aState;
			if (mProgressDialog != null)
			{
				mProgressDialog.Dismiss();
				mProgressDialog = null;
			}
			Compatibility.SetVisible(mBtnBack, aState == ActivityState.Details || aState == ActivityState.Anbieter || aState == ActivityState.Gallery
				|| aState == ActivityState.PinDetails || aState == ActivityState.AddPin || aState == ActivityState.AddLocation);
		}

		/// <summary>
		/// A negative index is the start page (TOP4) and leaves every tab button inactive.
		/// </summary>
		public virtual void SetCurrentTab(int aTab)
		{
			bool lIsTab = aTab >= 0 && aTab < TAB_ACTIONS.Length;
			mCurrentTabAction = lIsTab ? TAB_ACTIONS[aTab] : TabAction.TOP4;
			for (int i = 0; i < mTabs.Length; i++)
			{
				mTabs[i].Selected = (i == aTab);
			}
			SetMainCaption(lIsTab ? TAB_CAPTIONS[aTab] : "Top-Angebote");
		}

		public void SetMainCaption(string aCaption)
		{
			mMainCaption.Text = aCaption;
		}

		public void ShowProgressDialog(string aText)
		{
			mProgressDialog = ProgressDialog.Show(this, "", aText);
		}

		public int dp2px(float aDp)
		{
			return (int)(aDp * Resources.DisplayMetrics.Density + 0.5f);
		}

		public virtual void BtnBackClick()
		{
			OnBackPressed();
		}

		/// <summary>
		/// A sub-screen goes back to the screen it came from; a tab's own screen closes the app.
		/// </summary>
		public override void OnBackPressed()
		{
			switch (CurrentState)
			{
				case ActivityState.Details:
					SetState(ActivityState.Liste);
					break;
				case ActivityState.Anbieter:
				case ActivityState.Gallery:
					SetState(ActivityState.Details);
					break;
				case ActivityState.PinDetails:
					SetState(ActivityState.PinListe);
					break;
				case ActivityState.AddLocation:
					SetState(ActivityState.AddPin);
					break;
				case ActivityState.AddPin:
					SetState(ActivityState.Maske);
					break;
				default:
					base.OnBackPressed();
					break;
			}
		}
	}
}
