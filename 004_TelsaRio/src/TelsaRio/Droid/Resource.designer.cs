#pragma warning disable 1591

namespace TelsaRio.Droid {
	
	
	public partial class Resource {
		
		public partial class Animation {
			
			public const int fade_in = 2130771968;
			
			public const int no_anim = 2130771969;
			
			public const int Pulse = 2130771970;
			
			public const int rotate = 2130771971;
			
			static Animation() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation() {
			}
		}
		
		public partial class Color {
			
			public const int bar_text = 2131034112;
			
			public const int blue_color = 2131034113;
			
			public const int blue_low = 2131034114;
			
			public const int darkest_blue = 2131034115;
			
			public const int dot_color = 2131034116;
			
			public const int dot_fill_color = 2131034117;
			
			public const int greyclear = 2131034118;
			
			public const int iOS9Blue = 2131034119;
			
			public const int iOS9Gray = 2131034120;
			
			public const int LannerelActionbar = 2131034121;
			
			public const int line_color = 2131034122;
			
			public const int line_intro = 2131034123;
			
			public const int Non = 2131034124;
			
			public const int red_border = 2131034125;
			
			public const int SytavioActionbar = 2131034126;
			
			public const int TextColorOrange = 2131034127;
			
			public const int txt_grey_header = 2131034128;
			
			public const int WhiteColor = 2131034129;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Dimension {
			
			public const int actionbar_home_width = 2131099648;
			
			public const int shadow_width = 2131099649;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public partial class Drawable {
			
			public const int AnimationLeftBluePulse = 2131165184;
			
			public const int Arrow_down = 2131165185;
			
			public const int Arrow_right = 2131165186;
			
			public const int border_lannerel = 2131165187;
			
			public const int boxmap = 2131165188;
			
			public const int by_arrow_down_w = 2131165189;
			
			public const int by_arrow_up_w = 2131165190;
			
			public const int charger = 2131165191;
			
			public const int charger_base = 2131165192;
			
			public const int dchargingstationNew = 2131165193;
			
			public const int Docking = 2131165194;
			
			public const int Eco_Press = 2131165195;
			
			public const int error_outline = 2131165196;
			
			public const int error_sharp = 2131165197;
			
			public const int errorimage2 = 2131165198;
			
			public const int errorsharp = 2131165199;
			
			public const int exclamation_mark_big = 2131165200;
			
			public const int gp_robot_blue = 2131165201;
			
			public const int gp_robot_green = 2131165202;
			
			public const int ic_arrow_down_black_24dp = 2131165203;
			
			public const int ic_avoidzone = 2131165204;
			
			public const int ic_cleanzone = 2131165205;
			
			public const int ic_keyboard_arrow_right_black_24dp = 2131165206;
			
			public const int ic_left_menu_learnrobot = 2131165207;
			
			public const int ic_left_menu_online = 2131165208;
			
			public const int ic_left_menu_robot_settings = 2131165209;
			
			public const int ic_left_menu_settings = 2131165210;
			
			public const int ic_left_menu_userguide = 2131165211;
			
			public const int ic_left_menu_video = 2131165212;
			
			public const int iczonegoactive = 2131165213;
			
			public const int iczonenogoactive = 2131165214;
			
			public const int interactive_map = 2131165215;
			
			public const int interactivemaps_resize_fixed = 2131165216;
			
			public const int loading_indicator = 2131165217;
			
			public const int lost_location = 2131165218;
			
			public const int Lostink = 2131165219;
			
			public const int mapbackground = 2131165220;
			
			public const int maploading = 2131165221;
			
			public const int message_map = 2131165222;
			
			public const int no_loc = 2131165223;
			
			public const int no_map_available = 2131165224;
			
			public const int NoImage = 2131165225;
			
			public const int nomap = 2131165226;
			
			public const int oval_blue_avatar_robot_idle = 2131165227;
			
			public const int oval_white_red_avatar_robot = 2131165228;
			
			public const int Pass_icon_active = 2131165229;
			
			public const int Pass_icon_dark = 2131165230;
			
			public const int Power_Press = 2131165231;
			
			public const int question_mark_big = 2131165232;
			
			public const int Remote = 2131165233;
			
			public const int robot_charger_map = 2131165234;
			
			public const int robot_robotmap_new = 2131165235;
			
			public const int robotInCharger = 2131165236;
			
			public const int robotInMap = 2131165237;
			
			public const int RobotIssue = 2131165238;
			
			public const int rounded_white = 2131165239;
			
			public const int shared_nomap = 2131165240;
			
			public const int slidingmenu_shadow = 2131165241;
			
			public const int Standard_Press = 2131165242;
			
			public const int stepdotblue = 2131165243;
			
			public const int stepline = 2131165244;
			
			public const int tc_charger_organic_3 = 2131165245;
			
			public const int Turbo_off = 2131165246;
			
			public const int Turbo_on = 2131165247;
			
			public const int webshopmenu = 2131165248;
			
			public const int whitebackground = 2131165249;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			public const int action_bar = 2131296256;
			
			public const int advinfo_headline = 2131296257;
			
			public const int advinfo_list = 2131296258;
			
			public const int advinfo_show_hide = 2131296259;
			
			public const int appVersion = 2131296260;
			
			public const int areaview3 = 2131296261;
			
			public const int arrowImageView = 2131296262;
			
			public const int back = 2131296263;
			
			public const int BackButton = 2131296264;
			
			public const int bgCell = 2131296265;
			
			public const int boostModeRadioButton = 2131296266;
			
			public const int bottom_sheet = 2131296267;
			
			public const int bottomSheet = 2131296268;
			
			public const int btn_data_privacy_statement = 2131296269;
			
			public const int btn_refresh_adv_info = 2131296270;
			
			public const int btn_robot_settings_change_robot_name = 2131296271;
			
			public const int btn_robot_settings_eco_mode = 2131296272;
			
			public const int btn_robot_settings_firmware_upgrade = 2131296273;
			
			public const int btn_robot_settings_mute = 2131296274;
			
			public const int btn_robot_settings_preeditable = 2131296275;
			
			public const int btn_settings_change_password = 2131296276;
			
			public const int btn_settings_delete = 2131296277;
			
			public const int btn_settings_open_source = 2131296278;
			
			public const int btnBack = 2131296279;
			
			public const int btnContinue = 2131296280;
			
			public const int btnCustomPlay = 2131296281;
			
			public const int btnDone = 2131296282;
			
			public const int btnEdit = 2131296283;
			
			public const int btnEditZone = 2131296284;
			
			public const int btnHistory = 2131296285;
			
			public const int btnHome = 2131296286;
			
			public const int btnImSettings = 2131296287;
			
			public const int btnPause = 2131296288;
			
			public const int btnPlay = 2131296289;
			
			public const int btnPower = 2131296290;
			
			public const int btnPowerimg = 2131296291;
			
			public const int btnRegisterAccount = 2131296292;
			
			public const int btnreload = 2131296293;
			
			public const int btnSignin = 2131296294;
			
			public const int btnToggleTorch = 2131296295;
			
			public const int btnUpdate = 2131296296;
			
			public const int btnUpgrade = 2131296297;
			
			public const int button = 2131296298;
			
			public const int buttonadd = 2131296299;
			
			public const int buttonBack = 2131296300;
			
			public const int buttonNext = 2131296301;
			
			public const int buttonReset = 2131296302;
			
			public const int buttons_create_zone = 2131296303;
			
			public const int buttonScan = 2131296304;
			
			public const int cancelButtom = 2131296305;
			
			public const int CancelButton = 2131296306;
			
			public const int cancelCreateZone = 2131296307;
			
			public const int ccIncludeLayout = 2131296308;
			
			public const int change_cloud_label = 2131296309;
			
			public const int checkBox = 2131296310;
			
			public const int checkboxOn = 2131296311;
			
			public const int checkBoxSignUp = 2131296312;
			
			public const int cleaningStats = 2131296313;
			
			public const int collapse_toolbar = 2131296314;
			
			public const int collapsetoolbar = 2131296315;
			
			public const int collapsing_toolbar = 2131296316;
			
			public const int completeMapRadioButton = 2131296317;
			
			public const int confirmButton = 2131296318;
			
			public const int contexthelp = 2131296319;
			
			public const int coordinatorLayout1 = 2131296320;
			
			public const int correctNetwork = 2131296321;
			
			public const int createZone = 2131296322;
			
			public const int dashboard_left_menu_frame = 2131296323;
			
			public const int dashboard_middle_frame = 2131296324;
			
			public const int dashboardMap = 2131296325;
			
			public const int DatelabelHeaderView = 2131296326;
			
			public const int datetimeview = 2131296327;
			
			public const int del_zone = 2131296328;
			
			public const int Description = 2131296329;
			
			public const int dlg_popup_image = 2131296330;
			
			public const int doneNZoneProp = 2131296331;
			
			public const int ecoLayout = 2131296332;
			
			public const int ecoModeRadioButton = 2131296333;
			
			public const int ecoModeSwitch = 2131296334;
			
			public const int editMaps = 2131296335;
			
			public const int editTextAvoidName = 2131296336;
			
			public const int editTextCategory = 2131296337;
			
			public const int editTextName = 2131296338;
			
			public const int editTextRobotId = 2131296339;
			
			public const int editTextWifiPW = 2131296340;
			
			public const int editZoneform = 2131296341;
			
			public const int email = 2131296342;
			
			public const int errorLayout = 2131296343;
			
			public const int exp_list = 2131296344;
			
			public const int fab = 2131296345;
			
			public const int fabCancel = 2131296346;
			
			public const int fabCustomPlay = 2131296347;
			
			public const int fabHome = 2131296348;
			
			public const int fabPause = 2131296349;
			
			public const int fabPlay = 2131296350;
			
			public const int failedLayout = 2131296351;
			
			public const int first10 = 2131296352;
			
			public const int handleTextView = 2131296353;
			
			public const int headerTitle = 2131296354;
			
			public const int headline_text = 2131296355;
			
			public const int helpMessage = 2131296356;
			
			public const int helptitle = 2131296357;
			
			public const int ic_mapsactivity = 2131296358;
			
			public const int ic_mapsactivy = 2131296359;
			
			public const int ic_menu = 2131296360;
			
			public const int image_battery_status = 2131296361;
			
			public const int image_last_clean_letter = 2131296362;
			
			public const int image_map = 2131296363;
			
			public const int image_next_clean_bottom = 2131296364;
			
			public const int image_next_clean_letter = 2131296365;
			
			public const int image_no_connection = 2131296366;
			
			public const int image_position = 2131296367;
			
			public const int image_question = 2131296368;
			
			public const int image_star_next_clean = 2131296369;
			
			public const int imagebattery = 2131296370;
			
			public const int imageMap = 2131296371;
			
			public const int imagemap = 2131296372;
			
			public const int imageRobot = 2131296373;
			
			public const int imagerobot = 2131296374;
			
			public const int imageView1 = 2131296375;
			
			public const int imgArrow = 2131296376;
			
			public const int imgIcon = 2131296377;
			
			public const int indicator = 2131296378;
			
			public const int infoLabelMaps = 2131296379;
			
			public const int infoLabelZone = 2131296380;
			
			public const int initializing = 2131296381;
			
			public const int input = 2131296382;
			
			public const int iv1 = 2131296383;
			
			public const int iv_stop_cancel = 2131296384;
			
			public const int ivCriTank = 2131296385;
			
			public const int layout = 2131296386;
			
			public const int layout_for_top_padding = 2131296387;
			
			public const int layoutCleanded = 2131296388;
			
			public const int LayoutFirmwareCompatible = 2131296389;
			
			public const int LayoutFirmwareNonCompatible = 2131296390;
			
			public const int layoutLatest = 2131296391;
			
			public const int layoutNoConnection = 2131296392;
			
			public const int layoutNoMap = 2131296393;
			
			public const int layoutPlay = 2131296394;
			
			public const int layoutSuck = 2131296395;
			
			public const int layoutSummere = 2131296396;
			
			public const int layoutWifiCredentials = 2131296397;
			
			public const int lb_카 = 2131296398;
			
			public const int lb_obot = 2131296399;
			
			public const int lb_onnect = 2131296400;
			
			public const int lbLabel = 2131296401;
			
			public const int lblWifi = 2131296402;
			
			public const int lblWifi2 = 2131296403;
			
			public const int leftMenu_itemList = 2131296404;
			
			public const int linearlayout = 2131296405;
			
			public const int linearLayoutImage = 2131296406;
			
			public const int linearsteplines = 2131296407;
			
			public const int list_container = 2131296408;
			
			public const int listView = 2131296409;
			
			public const int listView1 = 2131296410;
			
			public const int listvieww = 2131296411;
			
			public const int lv = 2131296412;
			
			public const int main_container = 2131296413;
			
			public const int main_content = 2131296414;
			
			public const int main_panel = 2131296415;
			
			public const int mainContentView = 2131296416;
			
			public const int mainList = 2131296417;
			
			public const int Map_layout = 2131296418;
			
			public const int mapconfig = 2131296419;
			
			public const int maplabelview = 2131296420;
			
			public const int mapSelectLayout = 2131296421;
			
			public const int mapstarttext = 2131296422;
			
			public const int menu_help_button = 2131296423;
			
			public const int message_dismiss_button = 2131296424;
			
			public const int message_link_button = 2131296425;
			
			public const int message_link_button_text = 2131296426;
			
			public const int message_title = 2131296427;
			
			public const int messages_background = 2131296428;
			
			public const int NameInput = 2131296429;
			
			public const int nameTextView = 2131296430;
			
			public const int network_test_wrapper = 2131296431;
			
			public const int newrobot = 2131296432;
			
			public const int NextButton = 2131296433;
			
			public const int nextscheduleButton = 2131296434;
			
			public const int no_map_body = 2131296435;
			
			public const int no_map_header = 2131296436;
			
			public const int no_maps = 2131296437;
			
			public const int normalModeRadioButton = 2131296438;
			
			public const int noSSID = 2131296439;
			
			public const int notification_section = 2131296440;
			
			public const int notification_wrapper = 2131296441;
			
			public const int onb_header = 2131296442;
			
			public const int opensource_textapache = 2131296443;
			
			public const int opensource_textgpl = 2131296444;
			
			public const int opensource_textmit = 2131296445;
			
			public const int pager = 2131296446;
			
			public const int parent_view = 2131296447;
			
			public const int parentLinearLayout = 2131296448;
			
			public const int passwordicon = 2131296449;
			
			public const int pinkTreeBackground = 2131296450;
			
			public const int power_card_radio_group = 2131296451;
			
			public const int power_card_radio_high = 2131296452;
			
			public const int power_card_radio_low = 2131296453;
			
			public const int power_card_radio_medium = 2131296454;
			
			public const int powerLayout = 2131296455;
			
			public const int progressBar_upgrade = 2131296456;
			
			public const int pushCategory = 2131296457;
			
			public const int pushCategoryDescription = 2131296458;
			
			public const int radio_settings_imperial = 2131296459;
			
			public const int radio_settings_metric = 2131296460;
			
			public const int recyclerView = 2131296461;
			
			public const int removenZoneProp = 2131296462;
			
			public const int reset_password_wrapper = 2131296463;
			
			public const int robot_language_name = 2131296464;
			
			public const int robot_settings_change_language = 2131296465;
			
			public const int robot_settings_firmware_version_update_badge = 2131296466;
			
			public const int robot_settings_sub_header_change_person_name = 2131296467;
			
			public const int robot_settings_sub_header_firmware_version = 2131296468;
			
			public const int robot_settings_switch_robot = 2131296469;
			
			public const int robot_settings_wrapper_mute = 2131296470;
			
			public const int robot_settings_wrapper_power_level_checkbox = 2131296471;
			
			public const int robot_settings_wrapper_power_level_radio = 2131296472;
			
			public const int robotlanguage_list = 2131296473;
			
			public const int robotmenu = 2131296474;
			
			public const int robotsLayout = 2131296475;
			
			public const int root_view = 2131296476;
			
			public const int RootContainer = 2131296477;
			
			public const int rootView = 2131296478;
			
			public const int rootview = 2131296479;
			
			public const int schedule_time = 2131296480;
			
			public const int scheduleCancelScheduleZonesBTN = 2131296481;
			
			public const int scheduleChooseCustomZonesActivityLinearLayout = 2131296482;
			
			public const int scheduleChooseMapEmpty = 2131296483;
			
			public const int scheduleChooseMapNoZones = 2131296484;
			
			public const int scheduleChooseMapZones = 2131296485;
			
			public const int scheduleChoosePlay_ChoseMap_IV = 2131296486;
			
			public const int scheduleChooseZonesRV = 2131296487;
			
			public const int scheduleLinearLayoutSelectMapCustom = 2131296488;
			
			public const int scheduleSaveScheduleZones = 2131296489;
			
			public const int scheduleTimerIV = 2131296490;
			
			public const int seekbar = 2131296491;
			
			public const int selection_main = 2131296492;
			
			public const int showMonthTootalCleaning = 2131296493;
			
			public const int smalltext = 2131296494;
			
			public const int spinner = 2131296495;
			
			public const int spinnerLayout = 2131296496;
			
			public const int statusImageView = 2131296497;
			
			public const int switch_advertising_mail = 2131296498;
			
			public const int swtPushValue = 2131296499;
			
			public const int table = 2131296500;
			
			public const int tabs = 2131296501;
			
			public const int tabsHeader = 2131296502;
			
			public const int takingLongTime = 2131296503;
			
			public const int taskDate = 2131296504;
			
			public const int taskTitle = 2131296505;
			
			public const int taskZones = 2131296506;
			
			public const int tbConfirm = 2131296507;
			
			public const int tbNewPassword = 2131296508;
			
			public const int tbPassword = 2131296509;
			
			public const int tbRobotName = 2131296510;
			
			public const int tbxEmail = 2131296511;
			
			public const int termstext = 2131296512;
			
			public const int text_upgrade_progress = 2131296513;
			
			public const int textArea = 2131296514;
			
			public const int textareaview = 2131296515;
			
			public const int textCleaningArea = 2131296516;
			
			public const int textCommandStatus = 2131296517;
			
			public const int textDateCleaning = 2131296518;
			
			public const int textDuration = 2131296519;
			
			public const int textmessageview3 = 2131296520;
			
			public const int textNextClean = 2131296521;
			
			public const int textNoConnectionSubText = 2131296522;
			
			public const int textNoConnectionText = 2131296523;
			
			public const int textPitstops = 2131296524;
			
			public const int textProperty = 2131296525;
			
			public const int textRobotName = 2131296526;
			
			public const int textSubHeader = 2131296527;
			
			public const int textTime = 2131296528;
			
			public const int textTimeCleaning = 2131296529;
			
			public const int texttimeview = 2131296530;
			
			public const int textTotalCleaningArea = 2131296531;
			
			public const int textView1 = 2131296532;
			
			public const int textview123 = 2131296533;
			
			public const int textView2 = 2131296534;
			
			public const int textViewConfirmEmailAddressReg = 2131296535;
			
			public const int textViewCurrent = 2131296536;
			
			public const int textViewCurrentWifi = 2131296537;
			
			public const int textViewEmailAddressReg = 2131296538;
			
			public const int textViewEmailAddressSign = 2131296539;
			
			public const int textViewErrorMessage = 2131296540;
			
			public const int textViewForgotPassword = 2131296541;
			
			public const int textViewInstruction = 2131296542;
			
			public const int textViewMessage = 2131296543;
			
			public const int textViewOfflineBody = 2131296544;
			
			public const int textViewOfflineTitle = 2131296545;
			
			public const int textViewPasswordReg = 2131296546;
			
			public const int textViewPasswordSign = 2131296547;
			
			public const int textViewRegisterToSingIn = 2131296548;
			
			public const int textViewSinginToRegister = 2131296549;
			
			public const int textViewTermsAndCondition = 2131296550;
			
			public const int textViewText = 2131296551;
			
			public const int textViewText1 = 2131296552;
			
			public const int textViewWifi = 2131296553;
			
			public const int Title = 2131296554;
			
			public const int title = 2131296555;
			
			public const int titlewifiNetwork = 2131296556;
			
			public const int toolbar = 2131296557;
			
			public const int toolbar1 = 2131296558;
			
			public const int toolbar_image_menu = 2131296559;
			
			public const int topcontainer = 2131296560;
			
			public const int topLayout = 2131296561;
			
			public const int tvBreackingChangesLink = 2131296562;
			
			public const int tvCompFirmwareChanges = 2131296563;
			
			public const int tvCompFirmwareVersion = 2131296564;
			
			public const int tvLook = 2131296565;
			
			public const int tvNoMapDescription = 2131296566;
			
			public const int tvNoMapTitle = 2131296567;
			
			public const int tvNonCompFirmwareChanges = 2131296568;
			
			public const int tvNonCompFirmwareVersion = 2131296569;
			
			public const int tvNotificationError = 2131296570;
			
			public const int tvRobotHasStarted = 2131296571;
			
			public const int tvRobotName = 2131296572;
			
			public const int tvSpecialText = 2131296573;
			
			public const int txtPlayRunTime2 = 2131296574;
			
			public const int txtRobotName = 2131296575;
			
			public const int txtstatusmessage = 2131296576;
			
			public const int txtSummaryName = 2131296577;
			
			public const int undoLastChange = 2131296578;
			
			public const int utilitysContainer = 2131296579;
			
			public const int video = 2131296580;
			
			public const int videoBig = 2131296581;
			
			public const int videobig = 2131296582;
			
			public const int videov = 2131296583;
			
			public const int videoView1 = 2131296584;
			
			public const int videoView2 = 2131296585;
			
			public const int wifi_settings_button = 2131296586;
			
			public const int wifiItemHeading = 2131296587;
			
			public const int wrongNetwork = 2131296588;
			
			public const int z_go = 2131296589;
			
			public const int z_nogo = 2131296590;
			
			public const int zone_prop = 2131296591;
			
			public const int zoneListLayout = 2131296592;
			
			public const int ZoneNameClick = 2131296593;
			
			public const int ZoneNameView = 2131296594;
			
			public const int zonesform = 2131296595;
			
			public const int zonesRadioButton = 2131296596;
			
			public const int zoneTable = 2131296597;
			
			public const int zoneTypeAvoidForm = 2131296598;
			
			public const int zoneTypeForm = 2131296599;
			
			public const int ZoneTypeImageView = 2131296600;
			
			public const int ZoneTypeTextview = 2131296601;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			public const int abc_action_bar_title_item = 2131427328;
			
			public const int abc_action_bar_up_container = 2131427329;
			
			public const int abc_action_menu_item_layout = 2131427330;
			
			public const int abc_action_menu_layout = 2131427331;
			
			public const int abc_action_mode_bar = 2131427332;
			
			public const int abc_action_mode_close_item_material = 2131427333;
			
			public const int abc_activity_chooser_view = 2131427334;
			
			public const int abc_activity_chooser_view_list_item = 2131427335;
			
			public const int abc_alert_dialog_button_bar_material = 2131427336;
			
			public const int abc_alert_dialog_material = 2131427337;
			
			public const int abc_alert_dialog_title_material = 2131427338;
			
			public const int abc_cascading_menu_item_layout = 2131427339;
			
			public const int abc_dialog_title_material = 2131427340;
			
			public const int abc_expanded_menu_layout = 2131427341;
			
			public const int abc_list_menu_item_checkbox = 2131427342;
			
			public const int abc_list_menu_item_icon = 2131427343;
			
			public const int abc_list_menu_item_layout = 2131427344;
			
			public const int abc_list_menu_item_radio = 2131427345;
			
			public const int abc_popup_menu_header_item_layout = 2131427346;
			
			public const int abc_popup_menu_item_layout = 2131427347;
			
			public const int abc_screen_content_include = 2131427348;
			
			public const int abc_screen_simple = 2131427349;
			
			public const int abc_screen_simple_overlay_action_mode = 2131427350;
			
			public const int abc_screen_toolbar = 2131427351;
			
			public const int abc_search_dropdown_item_icons_2line = 2131427352;
			
			public const int abc_search_view = 2131427353;
			
			public const int abc_select_dialog_material = 2131427354;
			
			public const int abc_tooltip = 2131427355;
			
			public const int activity_schedule_choose_custom_zones = 2131427477;
			
			public const int activity_start = 2131427478;
			
			public const int ActivityDetailSchedule = 2131427479;
			
			public const int addZoneDialog = 2131427356;
			
			public const int advinfo_listitem = 2131427357;
			
			public const int app_settings = 2131427480;
			
			public const int app_settings_frame = 2131427358;
			
			public const int auth_login_panel = 2131427481;
			
			public const int auth_registration_panel = 2131427482;
			
			public const int cardview_map = 2131427483;
			
			public const int ChangeCloud = 2131427361;
			
			public const int change_password_frame = 2131427359;
			
			public const int change_robot_name_frame = 2131427360;
			
			public const int ChangePasswordPage = 2131427484;
			
			public const int ChangeRobotNamePage = 2131427485;
			
			public const int choiceProgram = 2131427362;
			
			public const int contactcenter = 2131427363;
			
			public const int content_frame = 2131427364;
			
			public const int custom_list_item = 2131427365;
			
			public const int custom_schedule = 2131427486;
			
			public const int customPlay = 2131427366;
			
			public const int CustomScheduleList = 2131427367;
			
			public const int customWiFiListViewItem = 2131427487;
			
			public const int Dashboard = 2131427488;
			
			public const int dashboard_frame = 2131427368;
			
			public const int dashboard_left_menu_cell_frame = 2131427369;
			
			public const int dashboard_left_menu_frame = 2131427370;
			
			public const int dashboard_left_menu_main = 2131427489;
			
			public const int dashboard_main = 2131427371;
			
			public const int dashboard_states_frame = 2131427372;
			
			public const int DashboardLeftMenuCell = 2131427490;
			
			public const int DashboardLeftMenuFragment = 2131427491;
			
			public const int DashboardLeftMenuLine = 2131427492;
			
			public const int DayItemList = 2131427373;
			
			public const int design_bottom_navigation_item = 2131427374;
			
			public const int design_bottom_sheet_dialog = 2131427375;
			
			public const int design_layout_snackbar = 2131427376;
			
			public const int design_layout_snackbar_include = 2131427377;
			
			public const int design_layout_tab_icon = 2131427378;
			
			public const int design_layout_tab_text = 2131427379;
			
			public const int design_menu_item_action_area = 2131427380;
			
			public const int design_navigation_item = 2131427381;
			
			public const int design_navigation_item_header = 2131427382;
			
			public const int design_navigation_item_separator = 2131427383;
			
			public const int design_navigation_item_subheader = 2131427384;
			
			public const int design_navigation_menu = 2131427385;
			
			public const int design_navigation_menu_item = 2131427386;
			
			public const int design_text_input_password_icon = 2131427387;
			
			public const int detailschedule = 2131427388;
			
			public const int DetailSchedulePage = 2131427493;
			
			public const int EditMap = 2131427389;
			
			public const int edittext_selector = 2131427390;
			
			public const int firmware_update = 2131427494;
			
			public const int firmwareupgrade = 2131427391;
			
			public const int GenericInputDialog = 2131427495;
			
			public const int GenericListViewInputDialog = 2131427496;
			
			public const int GuiListRowText = 2131427497;
			
			public const int Help = 2131427498;
			
			public const int HelpFragmentLayout = 2131427499;
			
			public const int HelpItem = 2131427392;
			
			public const int HelpPage = 2131427393;
			
			public const int HistoryActivityLayout = 2131427500;
			
			public const int HistoryDateTimeLayout = 2131427501;
			
			public const int HistoryHeaderCustomLayout = 2131427394;
			
			public const int HistoryListItemCustomLayout = 2131427395;
			
			public const int HistoryMain = 2131427396;
			
			public const int HistoryMapLayout = 2131427502;
			
			public const int HistorySelection = 2131427397;
			
			public const int HistorySelectionActivityLayout = 2131427503;
			
			public const int HistorySelectionChildLayout = 2131427504;
			
			public const int histselectionrow = 2131427398;
			
			public const int home = 2131427505;
			
			public const int IMList = 2131427399;
			
			public const int IMListItem = 2131427400;
			
			public const int IMListLayout = 2131427506;
			
			public const int imzonelistitem = 2131427507;
			
			public const int imzonelistitemheader = 2131427508;
			
			public const int InputWifiPassword = 2131427401;
			
			public const int interactive_map_layout = 2131427509;
			
			public const int item_adv_info = 2131427510;
			
			public const int item_main = 2131427402;
			
			public const int line_frame = 2131427403;
			
			public const int line_frame_light = 2131427404;
			
			public const int line_frame_standard = 2131427405;
			
			public const int MapCardHist = 2131427406;
			
			public const int mapdetail_zoom = 2131427511;
			
			public const int MapMenuBSheet = 2131427407;
			
			public const int MapSpinnerItem = 2131427408;
			
			public const int MapZoom = 2131427409;
			
			public const int menu_frame = 2131427410;
			
			public const int menu_frame_two = 2131427411;
			
			public const int message_fragment = 2131427512;
			
			public const int MessageItem = 2131427412;
			
			public const int messages_layout = 2131427513;
			
			public const int MessageWindow = 2131427413;
			
			public const int mtrl_layout_snackbar = 2131427414;
			
			public const int mtrl_layout_snackbar_include = 2131427415;
			
			public const int network_test_layout = 2131427514;
			
			public const int no_robot_connected_frame = 2131427417;
			
			public const int networktestframe = 2131427416;
			
			public const int NoRobotConnectedFragment = 2131427515;
			
			public const int notification_action = 2131427418;
			
			public const int notification_action_tombstone = 2131427419;
			
			public const int notification_media_action = 2131427420;
			
			public const int notification_media_cancel_action = 2131427421;
			
			public const int notification_template_big_media = 2131427422;
			
			public const int notification_template_big_media_custom = 2131427423;
			
			public const int notification_template_big_media_narrow = 2131427424;
			
			public const int notification_template_big_media_narrow_custom = 2131427425;
			
			public const int notification_template_custom_big = 2131427426;
			
			public const int notification_template_icon_group = 2131427427;
			
			public const int notification_template_lines_media = 2131427428;
			
			public const int notification_template_media = 2131427429;
			
			public const int notification_template_media_custom = 2131427430;
			
			public const int notification_template_part_chronometer = 2131427431;
			
			public const int notification_template_part_time = 2131427432;
			
			public const int onb_0_Screen_1_TurnRobot = 2131427516;
			
			public const int onb_0_screen_2_robot_id = 2131427517;
			
			public const int onb_1_screen_2_wifi = 2131427518;
			
			public const int Onb_2_Phase0_chooseNetwork = 2131427519;
			
			public const int Onb_2_Phase0_ConfirmNetwork = 2131427520;
			
			public const int Onb_2_Phase0_setNameOfRobot = 2131427521;
			
			public const int onb_activity_3_searchingforrobot = 2131427522;
			
			public const int OnboardingGreatScreen = 2131427523;
			
			public const int Opensource = 2131427524;
			
			public const int opensourceframe = 2131427433;
			
			public const int passwordcheckbox = 2131427434;
			
			public const int push_settings = 2131427435;
			
			public const int push_settingsrow = 2131427436;
			
			public const int PushSettings = 2131427525;
			
			public const int PushSettingsChildView = 2131427526;
			
			public const int Register = 2131427437;
			
			public const int reset_password_frame = 2131427438;
			
			public const int ResetPassword = 2131427527;
			
			public const int robot_settings = 2131427528;
			
			public const int robot_settings_frame = 2131427439;
			
			public const int RobotLanguage = 2131427440;
			
			public const int robotLanguageitem = 2131427441;
			
			public const int robotlist = 2131427442;
			
			public const int RobotMenu = 2131427529;
			
			public const int robotMenu = 2131427443;
			
			public const int row = 2131427444;
			
			public const int scanning_frame = 2131427445;
			
			public const int schedule_day_cell_frame = 2131427446;
			
			public const int schedule_entry_cell_frame = 2131427447;
			
			public const int schedule_frame = 2131427448;
			
			public const int ScheduledTaskEntry = 2131427530;
			
			public const int scheduleitem = 2131427449;
			
			public const int select_dialog_item_material = 2131427450;
			
			public const int select_dialog_multichoice_material = 2131427451;
			
			public const int select_dialog_singlechoice_material = 2131427452;
			
			public const int settings_view = 2131427531;
			
			public const int setup_searchin_frame = 2131427453;
			
			public const int SetupConfirmNetwork = 2131427454;
			
			public const int SetupConnectRobot = 2131427455;
			
			public const int SetupGreat = 2131427456;
			
			public const int SetupManualNetwork = 2131427457;
			
			public const int SetupNameRobot = 2131427458;
			
			public const int SetupNewRobot = 2131427459;
			
			public const int SetupScan = 2131427460;
			
			public const int SetupTurnRobot = 2131427461;
			
			public const int SetupWifi = 2131427462;
			
			public const int SignIn = 2131427463;
			
			public const int slidingmenumain = 2131427464;
			
			public const int start_frame = 2131427465;
			
			public const int support_simple_spinner_dropdown_item = 2131427466;
			
			public const int terms_frame = 2131427467;
			
			public const int TermsActivity = 2131427532;
			
			public const int two_row_cell = 2131427468;
			
			public const int two_row_cell_disabled = 2131427469;
			
			public const int user_input_dialog_box = 2131427470;
			
			public const int videoViewer = 2131427471;
			
			public const int videoviewer = 2131427533;
			
			public const int viewzones = 2131427534;
			
			public const int wifi_cell = 2131427472;
			
			public const int ZoneListChildLayout = 2131427473;
			
			public const int ZoneListHeaderLayout = 2131427474;
			
			public const int zxing_overlay = 2131427535;
			
			public const int zxingscanneractivitylayout = 2131427475;
			
			public const int zxingscannerfragmentlayout = 2131427476;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			public const int settings_menu = 2131492865;
			
			public const int ZoneeditorMenu = 2131492864;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public partial class Mipmap {
			
			public const int ic_launcher = 2131623936;
			
			public const int Icon = 2131623937;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public partial class Style {
			
			public const int ExpandedText = 2131689472;
			
			public const int TextAppearanceDashboardTitle = 2131689473;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
