#pragma warning disable 1591

namespace TelsaRio.Droid {
	
	
	public partial class Resource {
		
		public class Layout {
			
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
			
			public const int addZoneDialog = 2131427356;
			
			public const int advinfo_listitem = 2131427357;
			
			public const int app_settings_frame = 2131427358;
			
			public const int ChangeCloud = 2131427361;
			
			public const int change_password_frame = 2131427359;
			
			public const int change_robot_name_frame = 2131427360;
			
			public const int choiceProgram = 2131427362;
			
			public const int contactcenter = 2131427363;
			
			public const int content_frame = 2131427364;
			
			public const int custom_list_item = 2131427365;
			
			public const int customPlay = 2131427366;
			
			public const int CustomScheduleList = 2131427367;
			
			public const int dashboard_frame = 2131427368;
			
			public const int dashboard_left_menu_cell_frame = 2131427369;
			
			public const int dashboard_left_menu_frame = 2131427370;
			
			public const int dashboard_main = 2131427371;
			
			public const int dashboard_states_frame = 2131427372;
			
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
			
			public const int EditMap = 2131427389;
			
			public const int edittext_selector = 2131427390;
			
			public const int firmwareupgrade = 2131427391;
			
			public const int HelpItem = 2131427392;
			
			public const int HelpPage = 2131427393;
			
			public const int HistoryHeaderCustomLayout = 2131427394;
			
			public const int HistoryListItemCustomLayout = 2131427395;
			
			public const int HistoryMain = 2131427396;
			
			public const int HistorySelection = 2131427397;
			
			public const int histselectionrow = 2131427398;
			
			public const int IMList = 2131427399;
			
			public const int IMListItem = 2131427400;
			
			public const int InputWifiPassword = 2131427401;
			
			public const int item_main = 2131427402;
			
			public const int line_frame = 2131427403;
			
			public const int line_frame_light = 2131427404;
			
			public const int line_frame_standard = 2131427405;
			
			public const int MapCardHist = 2131427406;
			
			public const int MapMenuBSheet = 2131427407;
			
			public const int MapSpinnerItem = 2131427408;
			
			public const int MapZoom = 2131427409;
			
			public const int menu_frame = 2131427410;
			
			public const int menu_frame_two = 2131427411;
			
			public const int MessageItem = 2131427412;
			
			public const int MessageWindow = 2131427413;
			
			public const int mtrl_layout_snackbar = 2131427414;
			
			public const int mtrl_layout_snackbar_include = 2131427415;
			
			public const int no_robot_connected_frame = 2131427417;
			
			public const int networktestframe = 2131427416;
			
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
			
			public const int opensourceframe = 2131427433;
			
			public const int passwordcheckbox = 2131427434;
			
			public const int push_settings = 2131427435;
			
			public const int push_settingsrow = 2131427436;
			
			public const int Register = 2131427437;
			
			public const int reset_password_frame = 2131427438;
			
			public const int robot_settings_frame = 2131427439;
			
			public const int RobotLanguage = 2131427440;
			
			public const int robotLanguageitem = 2131427441;
			
			public const int robotlist = 2131427442;
			
			public const int robotMenu = 2131427443;
			
			public const int row = 2131427444;
			
			public const int scanning_frame = 2131427445;
			
			public const int schedule_day_cell_frame = 2131427446;
			
			public const int schedule_entry_cell_frame = 2131427447;
			
			public const int schedule_frame = 2131427448;
			
			public const int scheduleitem = 2131427449;
			
			public const int select_dialog_item_material = 2131427450;
			
			public const int select_dialog_multichoice_material = 2131427451;
			
			public const int select_dialog_singlechoice_material = 2131427452;
			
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
			
			public const int two_row_cell = 2131427468;
			
			public const int two_row_cell_disabled = 2131427469;
			
			public const int user_input_dialog_box = 2131427470;
			
			public const int videoViewer = 2131427471;
			
			public const int wifi_cell = 2131427472;
			
			public const int ZoneListChildLayout = 2131427473;
			
			public const int ZoneListHeaderLayout = 2131427474;
			
			public const int zxingscanneractivitylayout = 2131427475;
			
			public const int zxingscannerfragmentlayout = 2131427476;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			public const int ZoneeditorMenu = 2131492864;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
	}
}
#pragma warning restore 1591
