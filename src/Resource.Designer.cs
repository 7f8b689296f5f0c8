#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("garmetec.Resource", IsApplication=true)]

namespace garmetec
{
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		public static void UpdateIdValues()
		{
		}
		
		public class Attribute
		{
			
			// aapt resource value: 0x7f010000
			public const int fontname = 2130771968;
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int angebot_neu = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int angebot_privat = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int angebote_pin = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int angebote_preview_divider = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int angebote_preview_rahmen = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int angebote_preview_rahmen1 = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int angebote_preview_rahmen2 = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int ArrowRight = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int bar_oben_bg = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int bar_oben_logo = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int bar_unten_bg = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int btn_anbieter = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int btn_anrufen = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int btn_back = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int btn_mailen = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int btn_map = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int btn_pinicon = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int btn_pinit = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int btn_searchicon = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int btn_suchen = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int close = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int Dislike = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int facebook_icon = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int fav_off = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int fav_on = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int feedback_button = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int icon = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int img_error = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int img_laden = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int KategorienHeader = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int Like = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int marker_dst = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int marker_src = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int Pinboard = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int SpeakBubble = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int splash = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int tab_add_selected = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int tab_add_unselected = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int tab_angebote_selected = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int tab_angebote_unselected = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int tab_benzin_selected = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int tab_benzin_unselected = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int tab_favoriten_selected = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int tab_favoriten_unselected = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int tab_kategorien_selected = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int tab_kategorien_unselected = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int tab_news_selected = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int tab_news_unselected = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int tab_pins_selected = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int tab_pins_unselected = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int tab_selector_add = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int tab_selector_angebote = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int tab_selector_benzin = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int tab_selector_favoriten = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int tab_selector_kategorien = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int tab_selector_news = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int tab_selector_pins = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int tab_selector_settings = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int tab_selector_suche = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int tab_selector_topdeal = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int tab_settings_selected = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int tab_settings_unselected = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int tab_suche_selected = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int tab_suche_unselected = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int tab_topdeal_selected = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int tab_topdeal_unselected = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int teilen = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int thumb = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int toggle_selector_fav = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int angeboteback = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int angeboteback_ungerade = 2130837574;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public class Id
		{
			
			// aapt resource value: 0x7f06004e
			public const int AddComment = 2131099726;
			
			// aapt resource value: 0x7f06004f
			public const int AddCommentText = 2131099727;
			
			// aapt resource value: 0x7f060051
			public const int AddCommentTextEdit = 2131099729;
			
			// aapt resource value: 0x7f060016
			public const int AddLocationName = 2131099670;
			
			// aapt resource value: 0x7f060018
			public const int AddLocationSearch = 2131099672;
			
			// aapt resource value: 0x7f06001e
			public const int AddPinButton = 2131099678;
			
			// aapt resource value: 0x7f060017
			public const int AddPinCurrentLocation = 2131099671;
			
			// aapt resource value: 0x7f06001c
			public const int AddPinDescription = 2131099676;
			
			// aapt resource value: 0x7f06001b
			public const int AddPinImage = 2131099675;
			
			// aapt resource value: 0x7f06001d
			public const int AddPinLocation = 2131099677;
			
			// aapt resource value: 0x7f060015
			public const int AddPinLocationName = 2131099669;
			
			// aapt resource value: 0x7f06001a
			public const int AddPinTitle = 2131099674;
			
			// aapt resource value: 0x7f060026
			public const int AnbieterInfoBeschreibung = 2131099686;
			
			// aapt resource value: 0x7f060029
			public const int AnbieterInfoBtnAnrufen = 2131099689;
			
			// aapt resource value: 0x7f06002b
			public const int AnbieterInfoBtnFavorit = 2131099691;
			
			// aapt resource value: 0x7f06002a
			public const int AnbieterInfoBtnMailen = 2131099690;
			
			// aapt resource value: 0x7f060024
			public const int AnbieterInfoEntfernung = 2131099684;
			
			// aapt resource value: 0x7f060025
			public const int AnbieterInfoLogo = 2131099685;
			
			// aapt resource value: 0x7f060020
			public const int AnbieterInfoName1 = 2131099680;
			
			// aapt resource value: 0x7f060021
			public const int AnbieterInfoName2 = 2131099681;
			
			// aapt resource value: 0x7f060028
			public const int AnbieterInfoOeffnungszeiten = 2131099688;
			
			// aapt resource value: 0x7f060023
			public const int AnbieterInfoOrt = 2131099683;
			
			// aapt resource value: 0x7f060022
			public const int AnbieterInfoStrasse = 2131099682;
			
			// aapt resource value: 0x7f060041
			public const int AngebotListe = 2131099713;
			
			// aapt resource value: 0x7f060002
			public const int AngebotNeuImage = 2131099650;
			
			// aapt resource value: 0x7f060003
			public const int AngebotPrivatImage = 2131099651;
			
			// aapt resource value: 0x7f060031
			public const int AngeboteAlterPreis = 2131099697;
			
			// aapt resource value: 0x7f060036
			public const int AngeboteAnbieterName = 2131099702;
			
			// aapt resource value: 0x7f060038
			public const int AngeboteAnbieterOrt = 2131099704;
			
			// aapt resource value: 0x7f060037
			public const int AngeboteAnbieterStrasse = 2131099703;
			
			// aapt resource value: 0x7f060030
			public const int AngeboteEntfernung = 2131099696;
			
			// aapt resource value: 0x7f060042
			public const int AngeboteKeineAngebote = 2131099714;
			
			// aapt resource value: 0x7f060032
			public const int AngebotePreis = 2131099698;
			
			// aapt resource value: 0x7f060007
			public const int AngebotePreviewAlterPreis = 2131099655;
			
			// aapt resource value: 0x7f060000
			public const int AngebotePreviewBackground = 2131099648;
			
			// aapt resource value: 0x7f060006
			public const int AngebotePreviewEntfernung = 2131099654;
			
			// aapt resource value: 0x7f060001
			public const int AngebotePreviewImage = 2131099649;
			
			// aapt resource value: 0x7f060008
			public const int AngebotePreviewPreis = 2131099656;
			
			// aapt resource value: 0x7f060009
			public const int AngebotePreviewRabatt = 2131099657;
			
			// aapt resource value: 0x7f060005
			public const int AngebotePreviewSubTitle = 2131099653;
			
			// aapt resource value: 0x7f060004
			public const int AngebotePreviewTitle = 2131099652;
			
			// aapt resource value: 0x7f060033
			public const int AngeboteRabatt = 2131099699;
			
			// aapt resource value: 0x7f06002f
			public const int AngeboteSubTitle = 2131099695;
			
			// aapt resource value: 0x7f060035
			public const int AngeboteText = 2131099701;
			
			// aapt resource value: 0x7f06002e
			public const int AngeboteTitle = 2131099694;
			
			// aapt resource value: 0x7f06005b
			public const int BenzinSettingsLayout = 2131099739;
			
			// aapt resource value: 0x7f06005c
			public const int BenzinSpinner = 2131099740;
			
			// aapt resource value: 0x7f06000a
			public const int BigPinImage = 2131099658;
			
			// aapt resource value: 0x7f060013
			public const int BtnAddPin = 2131099667;
			
			// aapt resource value: 0x7f06003c
			public const int BtnAnbieter = 2131099708;
			
			// aapt resource value: 0x7f06003f
			public const int BtnAngeboteFeedback = 2131099711;
			
			// aapt resource value: 0x7f06002d
			public const int BtnAngeboteImage = 2131099693;
			
			// aapt resource value: 0x7f060044
			public const int BtnAngeboteImage1 = 2131099716;
			
			// aapt resource value: 0x7f060045
			public const int BtnAngeboteImage2 = 2131099717;
			
			// aapt resource value: 0x7f060046
			public const int BtnAngeboteImage3 = 2131099718;
			
			// aapt resource value: 0x7f060047
			public const int BtnAngeboteImage4 = 2131099719;
			
			// aapt resource value: 0x7f06003a
			public const int BtnAnrufen = 2131099706;
			
			// aapt resource value: 0x7f060065
			public const int BtnBack = 2131099749;
			
			// aapt resource value: 0x7f060034
			public const int BtnFacebookTeilen = 2131099700;
			
			// aapt resource value: 0x7f060039
			public const int BtnFavorit = 2131099705;
			
			// aapt resource value: 0x7f06003b
			public const int BtnMailen = 2131099707;
			
			// aapt resource value: 0x7f06004a
			public const int BtnShowMap = 2131099722;
			
			// aapt resource value: 0x7f060063
			public const int BtnSuche = 2131099747;
			
			// aapt resource value: 0x7f06005d
			public const int ClosedPetrolStations = 2131099741;
			
			// aapt resource value: 0x7f060071
			public const int CommentDate = 2131099761;
			
			// aapt resource value: 0x7f06000b
			public const int CommentDescription = 2131099659;
			
			// aapt resource value: 0x7f060072
			public const int CommentText = 2131099762;
			
			// aapt resource value: 0x7f060058
			public const int FavoritNotify = 2131099736;
			
			// aapt resource value: 0x7f06003e
			public const int FeedbackText = 2131099710;
			
			// aapt resource value: 0x7f060048
			public const int GalleryAngebote = 2131099720;
			
			// aapt resource value: 0x7f06000e
			public const int KategorieBild = 2131099662;
			
			// aapt resource value: 0x7f06000c
			public const int KategorieHeaderText = 2131099660;
			
			// aapt resource value: 0x7f06000d
			public const int KategorieImage = 2131099661;
			
			// aapt resource value: 0x7f06000f
			public const int KategorieText = 2131099663;
			
			// aapt resource value: 0x7f06004b
			public const int KategorienListe = 2131099723;
			
			// aapt resource value: 0x7f060064
			public const int LogoOben = 2131099748;
			
			// aapt resource value: 0x7f060012
			public const int MainAdd = 2131099666;
			
			// aapt resource value: 0x7f060014
			public const int MainAddLocation = 2131099668;
			
			// aapt resource value: 0x7f060019
			public const int MainAddPin = 2131099673;
			
			// aapt resource value: 0x7f06001f
			public const int MainAnbieterInfo = 2131099679;
			
			// aapt resource value: 0x7f06002c
			public const int MainAngebotDetail = 2131099692;
			
			// aapt resource value: 0x7f06003d
			public const int MainAngebotFeedback = 2131099709;
			
			// aapt resource value: 0x7f060040
			public const int MainAngebotMaske = 2131099712;
			
			// aapt resource value: 0x7f060066
			public const int MainCaption = 2131099750;
			
			// aapt resource value: 0x7f060043
			public const int MainDetailBilder = 2131099715;
			
			// aapt resource value: 0x7f060049
			public const int MainMapLayout = 2131099721;
			
			// aapt resource value: 0x7f06004c
			public const int MainPinDetail = 2131099724;
			
			// aapt resource value: 0x7f060052
			public const int MainPinsMaske = 2131099730;
			
			// aapt resource value: 0x7f060011
			public const int MainScrollView = 2131099665;
			
			// aapt resource value: 0x7f060056
			public const int MainSettings = 2131099734;
			
			// aapt resource value: 0x7f06005e
			public const int MainSuche = 2131099742;
			
			// aapt resource value: 0x7f060010
			public const int MainView = 2131099664;
			
			// aapt resource value: 0x7f060027
			public const int OeffnungszeitenLayout = 2131099687;
			
			// aapt resource value: 0x7f06004d
			public const int PinCommentsList = 2131099725;
			
			// aapt resource value: 0x7f06007a
			public const int PinDislike = 2131099770;
			
			// aapt resource value: 0x7f060078
			public const int PinLike = 2131099768;
			
			// aapt resource value: 0x7f060076
			public const int PinPreviewDescription = 2131099766;
			
			// aapt resource value: 0x7f060079
			public const int PinPreviewDislikeText = 2131099769;
			
			// aapt resource value: 0x7f060075
			public const int PinPreviewImage = 2131099765;
			
			// aapt resource value: 0x7f060077
			public const int PinPreviewLikeText = 2131099767;
			
			// aapt resource value: 0x7f060074
			public const int PinPreviewTitle = 2131099764;
			
			// aapt resource value: 0x7f060055
			public const int PinsKeinePins = 2131099733;
			
			// aapt resource value: 0x7f060053
			public const int PinsListeLeft = 2131099731;
			
			// aapt resource value: 0x7f060054
			public const int PinsListeRight = 2131099732;
			
			// aapt resource value: 0x7f060073
			public const int PinsPreviewBackground = 2131099763;
			
			// aapt resource value: 0x7f060050
			public const int SendComment = 2131099728;
			
			// aapt resource value: 0x7f06007b
			public const int Space = 2131099771;
			
			// aapt resource value: 0x7f06005f
			public const int SucheBegriff = 2131099743;
			
			// aapt resource value: 0x7f060060
			public const int SucheSpinner = 2131099744;
			
			// aapt resource value: 0x7f060062
			public const int SucheUmkreisSlider = 2131099746;
			
			// aapt resource value: 0x7f060061
			public const int SucheUmkreisText = 2131099745;
			
			// aapt resource value: 0x7f06006b
			public const int Tab0 = 2131099755;
			
			// aapt resource value: 0x7f06006c
			public const int Tab1 = 2131099756;
			
			// aapt resource value: 0x7f06006f
			public const int Tab2 = 2131099759;
			
			// aapt resource value: 0x7f060070
			public const int Tab3 = 2131099760;
			
			// aapt resource value: 0x7f06006a
			public const int Tab4 = 2131099754;
			
			// aapt resource value: 0x7f060069
			public const int Tab5 = 2131099753;
			
			// aapt resource value: 0x7f060068
			public const int Tab6 = 2131099752;
			
			// aapt resource value: 0x7f06006d
			public const int Tab7 = 2131099757;
			
			// aapt resource value: 0x7f060067
			public const int Tab8 = 2131099751;
			
			// aapt resource value: 0x7f06006e
			public const int Tab9 = 2131099758;
			
			// aapt resource value: 0x7f06005a
			public const int UmkreisSlider = 2131099738;
			
			// aapt resource value: 0x7f060059
			public const int UmkreisText = 2131099737;
			
			// aapt resource value: 0x7f06007d
			public const int tabsimage = 2131099773;
			
			// aapt resource value: 0x7f06007c
			public const int tabslayout = 2131099772;
			
			// aapt resource value: 0x7f060057
			public const int textView1 = 2131099735;
			
			// aapt resource value: 0x7f06007e
			public const int AnbieterBeschreibung = 2131099774;
			
			// aapt resource value: 0x7f06007f
			public const int AnbieterInfo = 2131099775;
			
			// aapt resource value: 0x7f060080
			public const int AnbieterOeffnungszeiten = 2131099776;
			
			// aapt resource value: 0x7f060081
			public const int AngebotDetail = 2131099777;
			
			// aapt resource value: 0x7f060082
			public const int Angebote_PreviewAlterPreis = 2131099778;
			
			// aapt resource value: 0x7f060083
			public const int Angebote_PreviewEntfernung = 2131099779;
			
			// aapt resource value: 0x7f060084
			public const int Angebote_PreviewImage = 2131099780;
			
			// aapt resource value: 0x7f060085
			public const int Angebote_PreviewNewImage = 2131099781;
			
			// aapt resource value: 0x7f060086
			public const int Angebote_PreviewPreis = 2131099782;
			
			// aapt resource value: 0x7f060087
			public const int Angebote_PreviewPrivatImage = 2131099783;
			
			// aapt resource value: 0x7f060088
			public const int Angebote_PreviewRabatt = 2131099784;
			
			// aapt resource value: 0x7f060089
			public const int Angebote_PreviewSubTitle = 2131099785;
			
			// aapt resource value: 0x7f06008a
			public const int Angebote_PreviewTitle = 2131099786;
			
			// aapt resource value: 0x7f06008b
			public const int Anruf = 2131099787;
			
			// aapt resource value: 0x7f06008c
			public const int BtnAngebot1 = 2131099788;
			
			// aapt resource value: 0x7f06008d
			public const int BtnAngebot2 = 2131099789;
			
			// aapt resource value: 0x7f06008e
			public const int BtnAngebot3 = 2131099790;
			
			// aapt resource value: 0x7f06008f
			public const int BtnAngebot4 = 2131099791;
			
			// aapt resource value: 0x7f060090
			public const int BtnErstesAngebotBild = 2131099792;
			
			// aapt resource value: 0x7f060091
			public const int BtnFacebook = 2131099793;
			
			// aapt resource value: 0x7f060092
			public const int BtnFeedback = 2131099794;
			
			// aapt resource value: 0x7f060093
			public const int BtnShowMapLayout = 2131099795;
			
			// aapt resource value: 0x7f060094
			public const int CanvasLayout = 2131099796;
			
			// aapt resource value: 0x7f060095
			public const int CommentDateText = 2131099797;
			
			// aapt resource value: 0x7f060096
			public const int DetailBilder = 2131099798;
			
			// aapt resource value: 0x7f060097
			public const int ET_SuchText = 2131099799;
			
			// aapt resource value: 0x7f060098
			public const int Favorit = 2131099800;
			
			// aapt resource value: 0x7f060099
			public const int FeedbackPerMail = 2131099801;
			
			// aapt resource value: 0x7f06009a
			public const int GarmetecAnbieterOeffnungszeiten = 2131099802;
			
			// aapt resource value: 0x7f06009b
			public const int Garmetec_Scroll = 2131099803;
			
			// aapt resource value: 0x7f06009c
			public const int IV_Partnerlogo = 2131099804;
			
			// aapt resource value: 0x7f06009d
			public const int ImageButton1123 = 2131099805;
			
			// aapt resource value: 0x7f06009e
			public const int ImageZoom = 2131099806;
			
			// aapt resource value: 0x7f06009f
			public const int KeineAngebote = 2131099807;
			
			// aapt resource value: 0x7f0600a0
			public const int Mail = 2131099808;
			
			// aapt resource value: 0x7f0600a1
			public const int PinCommentLayout = 2131099809;
			
			// aapt resource value: 0x7f0600a2
			public const int PinTextView = 2131099810;
			
			// aapt resource value: 0x7f0600a3
			public const int SP_SucheKat = 2131099811;
			
			// aapt resource value: 0x7f0600a4
			public const int Seekbar_bereich = 2131099812;
			
			// aapt resource value: 0x7f0600a5
			public const int Seekbar_umkreis = 2131099813;
			
			// aapt resource value: 0x7f0600a6
			public const int Settings = 2131099814;
			
			// aapt resource value: 0x7f0600a7
			public const int Settings_FavoritNotify = 2131099815;
			
			// aapt resource value: 0x7f0600a8
			public const int Settings_Umkreis_Slider = 2131099816;
			
			// aapt resource value: 0x7f0600a9
			public const int Settings_Umkreis_Text = 2131099817;
			
			// aapt resource value: 0x7f0600aa
			public const int Spinner_Benzinarten = 2131099818;
			
			// aapt resource value: 0x7f0600ab
			public const int TV_PartnerInfo = 2131099819;
			
			// aapt resource value: 0x7f0600ac
			public const int btnShowMap = 2131099820;
			
			// aapt resource value: 0x7f0600ad
			public const int geschlossebne_tankstellen = 2131099821;
			
			// aapt resource value: 0x7f0600ae
			public const int lin_maskesearch = 2131099822;
			
			// aapt resource value: 0x7f0600af
			public const int listView1 = 2131099823;
			
			// aapt resource value: 0x7f0600b0
			public const int listViewComments = 2131099824;
			
			// aapt resource value: 0x7f0600b1
			public const int listview_kategorien = 2131099825;
			
			// aapt resource value: 0x7f0600b2
			public const int mAddButton = 2131099826;
			
			// aapt resource value: 0x7f0600b3
			public const int mAddPinButton = 2131099827;
			
			// aapt resource value: 0x7f0600b4
			public const int mAddPinDescription = 2131099828;
			
			// aapt resource value: 0x7f0600b5
			public const int mAddPinImage = 2131099829;
			
			// aapt resource value: 0x7f0600b6
			public const int mAddPinLocation = 2131099830;
			
			// aapt resource value: 0x7f0600b7
			public const int mAddPinTitle = 2131099831;
			
			// aapt resource value: 0x7f0600b8
			public const int mAddPinView = 2131099832;
			
			// aapt resource value: 0x7f0600b9
			public const int mAddView = 2131099833;
			
			// aapt resource value: 0x7f0600ba
			public const int mainangebotmaske = 2131099834;
			
			// aapt resource value: 0x7f0600bb
			public const int mainpinsmaske = 2131099835;
			
			// aapt resource value: 0x7f0600bc
			public const int pinPreviewDescription = 2131099836;
			
			// aapt resource value: 0x7f0600bd
			public const int pinPreviewDislikeButton = 2131099837;
			
			// aapt resource value: 0x7f0600be
			public const int pinPreviewDislikeText = 2131099838;
			
			// aapt resource value: 0x7f0600bf
			public const int pinPreviewImageButton = 2131099839;
			
			// aapt resource value: 0x7f0600c0
			public const int pinPreviewLikeButton = 2131099840;
			
			// aapt resource value: 0x7f0600c1
			public const int pinPreviewLikeText = 2131099841;
			
			// aapt resource value: 0x7f0600c2
			public const int pinPreviewTitle = 2131099842;
			
			// aapt resource value: 0x7f0600c3
			public const int pinlist_left = 2131099843;
			
			// aapt resource value: 0x7f0600c4
			public const int pinlist_right = 2131099844;
			
			// aapt resource value: 0x7f0600c5
			public const int space = 2131099845;
			
			// aapt resource value: 0x7f0600c6
			public const int tv_keine_pins = 2131099846;
			
			// aapt resource value: 0x7f0600c7
			public const int mAddLocationView = 2131099847;
			
			// aapt resource value: 0x7f0600c8
			public const int mSearchLocationText = 2131099848;
			
			// aapt resource value: 0x7f0600c9
			public const int mLocationText = 2131099849;
			
			// aapt resource value: 0x7f0600ca
			public const int mSearchLocationButton = 2131099850;
			
			// aapt resource value: 0x7f0600cb
			public const int mFinishButton = 2131099851;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int AngebotePreviewRow = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int CommentListHeader = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int KategorieListHeader = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int KategorienRow = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int Main = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int MainAdd = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int MainAddLocation = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int MainAddPin = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int MainAnbieterInfo = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int MainAngebotDetail = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int MainAngebotFeedback = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int MainAngebotListe = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int MainDetailBilder = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int MainGallery = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int MainGoogleMap = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int MainKategorienListe = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int MainPinDetails = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int MainPinsListe = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int MainSeparator = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int MainSettings = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int MainSuche = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int MenuOben = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int MenuUnten = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int PinCommentRow = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int PinsPreviewRow = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int tabs = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int CommentCell = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int KategorieCell = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int PinListHeader = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int PinView = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int fragment_header = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int preview_liste_item_layout = 2130903071;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public class String
		{
			
			// aapt resource value: 0x7f040009
			public const int addpin = 2130968585;
			
			// aapt resource value: 0x7f040000
			public const int app_name = 2130968576;
			
			// aapt resource value: 0x7f040008
			public const int feedback = 2130968584;
			
			// aapt resource value: 0x7f040007
			public const int impressum = 2130968583;
			
			// aapt resource value: 0x7f04000a
			public const int kategorientext = 2130968586;
			
			// aapt resource value: 0x7f040001
			public const int tab_angebote = 2130968577;
			
			// aapt resource value: 0x7f040003
			public const int tab_favoriten = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int tab_kategorien = 2130968580;
			
			// aapt resource value: 0x7f040002
			public const int tab_topdeal = 2130968578;
			
			// aapt resource value: 0x7f040006
			public const int webview_html_bright = 2130968582;
			
			// aapt resource value: 0x7f040005
			public const int webview_html_dark = 2130968581;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public class Style
		{
			
			// aapt resource value: 0x7f050000
			public const int ActivityMain = 2131034112;
			
			// aapt resource value: 0x7f05000b
			public const int AngeboteAlterPreis = 2131034123;
			
			// aapt resource value: 0x7f050009
			public const int AngeboteBold = 2131034121;
			
			// aapt resource value: 0x7f050007
			public const int AngeboteCaption = 2131034119;
			
			// aapt resource value: 0x7f05000a
			public const int AngeboteKursiv = 2131034122;
			
			// aapt resource value: 0x7f050008
			public const int AngeboteNormal = 2131034120;
			
			// aapt resource value: 0x7f05000c
			public const int AngeboteRabatt = 2131034124;
			
			// aapt resource value: 0x7f050010
			public const int EditText = 2131034128;
			
			// aapt resource value: 0x7f050011
			public const int Feedback = 2131034129;
			
			// aapt resource value: 0x7f050005
			public const int GalleryCaptionText = 2131034117;
			
			// aapt resource value: 0x7f050014
			public const int KategorienHeaderNormal = 2131034132;
			
			// aapt resource value: 0x7f05000e
			public const int KategorienRowText = 2131034126;
			
			// aapt resource value: 0x7f050004
			public const int MainCaptionText = 2131034116;
			
			// aapt resource value: 0x7f050012
			public const int PinBold = 2131034130;
			
			// aapt resource value: 0x7f050013
			public const int PinNormal = 2131034131;
			
			// aapt resource value: 0x7f05000f
			public const int SettingsKursiv = 2131034127;
			
			// aapt resource value: 0x7f050002
			public const int TextBold = 2131034114;
			
			// aapt resource value: 0x7f050003
			public const int TextItalic = 2131034115;
			
			// aapt resource value: 0x7f050001
			public const int TextNormal = 2131034113;
			
			// aapt resource value: 0x7f05000d
			public const int Theme_Splash = 2131034125;
			
			// aapt resource value: 0x7f050006
			public const int WaitText = 2131034118;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public class Styleable
		{
			
			// aapt resource value: { 0x7f010000 }
			public static int[] MyTextView = new int[] {
					2130771968};
			
			// aapt resource value: 0
			public const int MyTextView_fontname = 0;
			
			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable()
			{
			}
		}
	}
}
#pragma warning restore 1591
