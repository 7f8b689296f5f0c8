/*
 * Adds the search form: a free-text term, a category spinner and a radius slider, combined into
 * one filter expression when the search button is clicked. The spinner is filled lazily the first
 * time the form is shown on the search tab, from the shared Kategorien collection with an alle
 * entry first. The slider's progress is an index into RADIUSES, both for its starting position and
 * for the radius passed to Suche.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.IO;
namespace garmetec
{
    [Activity(Label = "Activity80Suche")]
    public class Activity80Suche : Activity70Kategorien
    {
        private LinearLayout mSuche;
        private EditText mSuchBegriff;
        private SeekBar mUmkreisSlider;
        private Compatibility.MyTextView mUmkreisText;
        private ArrayAdapter<Kategorie> mAdapter;
        private Spinner mKategorieSpinner;
        private UmkreisOnTouchListener mListener;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            mSuche = FindViewById<LinearLayout>(Resource.Id.lin_maskesearch);
            mSuchBegriff = FindViewById<EditText>(Resource.Id.ET_SuchText);
            mKategorieSpinner = FindViewById<Spinner>(Resource.Id.SP_SucheKat);

            mAdapter = new ArrayAdapter<Kategorie>(this, Android.Resource.Layout.SimpleSpinnerItem);
            mAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            mKategorieSpinner.Adapter = mAdapter;


            mUmkreisSlider = FindViewById<SeekBar>(Resource.Id.Seekbar_umkreis);
            mUmkreisText = FindViewById<Compatibility.MyTextView>(Resource.Id.Seekbar_bereich);
            // The listener gets the slider, its label and the radius table. SetState calls Update
            // on it each time the form is shown.
            mListener = new UmkreisOnTouchListener(mUmkreisSlider, mUmkreisText, RADIUSES);
            mUmkreisSlider.SetOnTouchListener(mListener);
            // The saved radius index sets the slider's starting position.
            mUmkreisSlider.Progress = SettingsUmkreisIndex;

            FindViewById<ImageButton>(Resource.Id.ImageButton1123).Click += (o, e) => BtnSucheClick();
        }

        

        private void BtnSucheClick()
        {            
            // The filter always starts non-empty, so the empty-string checks below always insert
            // AND.
            string suchstring = "angebote.PetrolStation=false";

            if (mSuchBegriff.Text != "")
            {
                // Example: the term Pizza gives angebote.PetrolStation=false AND
                // angebote.Suchworte like '%Pizza%'. Quotes in the term are doubled.
                suchstring += (suchstring == "" ? "" : " AND ") + "angebote.Suchworte like '%" + EscapeSql(mSuchBegriff.Text) + "%'";
            }

            // The alle entry has ID -1 and no selection also leaves -1, so neither adds a category
            // filter. Only positive IDs do.
            long kategorieID = -1;
            if (mKategorieSpinner.SelectedItemPosition >= 0)
            {
                kategorieID = mAdapter.GetItem(mKategorieSpinner.SelectedItemPosition).ID;
            }
            if (kategorieID > 0)
            {
                suchstring += (suchstring == "" ? "" : " AND ") + "KategorieId=" + kategorieID;
            }
            InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
            imm.HideSoftInputFromWindow(mSuchBegriff.WindowToken, 0);
            // The radius is looked up by slider position, so the slider's maximum has to stay
            // within the bounds of RADIUSES.
            Suche(suchstring, RADIUSES[mUmkreisSlider.Progress]);
            SetState(ActivityState.Loading);
        }

        public override void SetCurrentTab(int aTab)
        {
            base.SetCurrentTab(aTab);
        }

        public override void SetState(ActivityState aState)
        {
            base.SetState(aState);

            if (aState == ActivityState.Maske && CurrentTabAction == TabAction.SUCHE)
            {

                // Filled only while the spinner is empty, so later changes to Kategorien do not
                // reach it. The copy takes a snapshot of Kategorien before iterating.
                if (mAdapter.Count == 0)
                {
                    mAdapter.Clear();
                    mAdapter.Add(new Kategorie(-1, "alle", "", ""));
                    List<Kategorie> KategorieList = new List<Kategorie>(Kategorien);
                    foreach (Kategorie kategorie in KategorieList)
                    {
                        mAdapter.Add(kategorie);
                    }
                }


                Compatibility.Show(mSuche);
                mListener.Update();
            }

            else
            {
                Compatibility.Hide(mSuche);

            }
        }
        

    }
}
