#pragma warning disable 1591

namespace _melnoTiaAndroid {
	
	
	/// <summary>
	///  Máy phát sinh tự động dựa trên các nguồn của ứng dụng.
	///  Mục đích tạo thay đổi được mã tự động có thể gây ra hiện tượng hoạt động không chính xác và nó sẽ tạo lại
	///  khi xây dựng trình biên dịch. 
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		public partial class Integer {
			
			// aapt resource value: 0x7f0b0000
			public const int mr_controller_volume_group_list_animation_duration_ms = 2131492864;
			
			// aapt resource value: 0x7f0b0001
			public const int mr_controller_volume_group_list_fade_in_duration_ms = 2131492865;
			
			// aapt resource value: 0x7f0b0002
			public const int mr_controller_volume_group_list_fade_out_duration_ms = 2131492866;
			
			// aapt resource value: 0x7f0b0003
			public const int abc_config_activityDefaultDur = 2131492867;
			
			// aapt resource value: 0x7f0b0004
			public const int abc_config_activityShortDur = 2131492868;
			
			// aapt resource value: 0x7f0b0008
			public const int app_bar_elevation_anim_duration = 2131492872;
			
			// aapt resource value: 0x7f0b0009
			public const int bottom_sheet_slide_duration = 2131492873;
			
			// aapt resource value: 0x7f0b0005
			public const int cancel_button_image_alpha = 2131492869;
			
			// aapt resource value: 0x7f0b0006
			public const int config_tooltipAnimTime = 2131492870;
			
			// aapt resource value: 0x7f0b0007
			public const int design_snackbar_text_max_lines = 2131492871;
			
			// aapt resource value: 0x7f0b000a
			public const int hide_password_duration = 2131492874;
			
			// aapt resource value: 0x7f0b000b
			public const int show_password_duration = 2131492875;
			
			// aapt resource value: 0x7f0b000c
			public const int status_bar_notification_info_maxnum = 2131492876;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public partial class Interpolator {
			
			// aapt resource value: 0x7f040000
			public const int mr_fast_out_slow_in = 2131099648;
			
			// aapt resource value: 0x7f040001
			public const int mr_linear_out_slow_in = 2131099649;
			
			static Interpolator() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Interpolator() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f03002f
			public const int mr_playback_control = 2130903087;
			
			// aapt resource value: 0x7f030031
			public const int notification_action = 2130903089;
			
			// aapt resource value: 0x7f030032
			public const int notification_action_tombstone = 2130903090;
			
			// aapt resource value: 0x7f030033
			public const int notification_media_action = 2130903091;
			
			// aapt resource value: 0x7f030034
			public const int notification_media_cancel_action = 2130903092;
			
			// aapt resource value: 0x7f030035
			public const int notification_template_big_media = 2130903093;
			
			// aapt resource value: 0x7f030036
			public const int notification_template_big_media_custom = 2130903094;
			
			// aapt resource value: 0x7f030037
			public const int notification_template_big_media_narrow = 2130903095;
			
			// aapt resource value: 0x7f030038
			public const int notification_template_big_media_narrow_custom = 2130903096;
			
			// aapt resource value: 0x7f030039
			public const int notification_template_custom_big = 2130903097;
			
			// aapt resource value: 0x7f03003a
			public const int notification_template_icon_group = 2130903098;
			
			// aapt resource value: 0x7f03003b
			public const int notification_template_lines_media = 2130903099;
			
			// aapt resource value: 0x7f03003c
			public const int notification_template_media = 2130903100;
			
			// aapt resource value: 0x7f03003d
			public const int notification_template_media_custom = 2130903101;
			
			// aapt resource value: 0x7f03003e
			public const int notification_template_part_chronometer = 2130903102;
			
			// aapt resource value: 0x7f03003f
			public const int notification_template_part_time = 2130903103;
			
			// aapt resource value: 0x7f030000
			public const int abc_action_bar_title_item = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int abc_action_bar_up_container = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int abc_action_menu_item_layout = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int abc_action_menu_layout = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int abc_action_mode_bar = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int abc_action_mode_close_item_material = 2130903045;
			
			// aapt resource value: 0x7f030040
			public const int select_dialog_item_material = 2130903104;
			
			// aapt resource value: 0x7f030041
			public const int select_dialog_multichoice_material = 2130903105;
			
			// aapt resource value: 0x7f030042
			public const int select_dialog_singlechoice_material = 2130903106;
			
			// aapt resource value: 0x7f030043
			public const int support_simple_spinner_dropdown_item = 2130903107;
			
			// aapt resource value: 0x7f03000b
			public const int abc_dialog_title_material = 2130903051;
			
			// aapt resource value: 0x7f030006
			public const int abc_activity_chooser_view = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int abc_activity_chooser_view_list_item = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int abc_alert_dialog_button_bar_material = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int abc_alert_dialog_material = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int abc_alert_dialog_title_material = 2130903050;
			
			// aapt resource value: 0x7f03000c
			public const int abc_expanded_menu_layout = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int abc_list_menu_item_checkbox = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int abc_list_menu_item_icon = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int abc_list_menu_item_layout = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int abc_list_menu_item_radio = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int abc_popup_menu_header_item_layout = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int abc_popup_menu_item_layout = 2130903058;
			
			// aapt resource value: 0x7f030014
			public const int abc_screen_simple = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int abc_screen_simple_overlay_action_mode = 2130903061;
			
			// aapt resource value: 0x7f030013
			public const int abc_screen_content_include = 2130903059;
			
			// aapt resource value: 0x7f030018
			public const int abc_search_view = 2130903064;
			
			// aapt resource value: 0x7f030016
			public const int abc_screen_toolbar = 2130903062;
			
			// aapt resource value: 0x7f03002b
			public const int mr_chooser_dialog = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public const int mr_chooser_list_item = 2130903084;
			
			// aapt resource value: 0x7f03002d
			public const int mr_controller_material_dialog_b = 2130903085;
			
			// aapt resource value: 0x7f03002e
			public const int mr_controller_volume_item = 2130903086;
			
			// aapt resource value: 0x7f030019
			public const int abc_select_dialog_material = 2130903065;
			
			// aapt resource value: 0x7f030017
			public const int abc_search_dropdown_item_icons_2line = 2130903063;
			
			// aapt resource value: 0x7f03001a
			public const int design_bottom_navigation_item = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int design_bottom_sheet_dialog = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int design_layout_snackbar = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int design_layout_snackbar_include = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int design_layout_tab_icon = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int design_layout_tab_text = 2130903071;
			
			// aapt resource value: 0x7f030020
			public const int design_menu_item_action_area = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int design_navigation_item = 2130903073;
			
			// aapt resource value: 0x7f030022
			public const int design_navigation_item_header = 2130903074;
			
			// aapt resource value: 0x7f030023
			public const int design_navigation_item_separator = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int design_navigation_item_subheader = 2130903076;
			
			// aapt resource value: 0x7f030025
			public const int design_navigation_menu = 2130903077;
			
			// aapt resource value: 0x7f030026
			public const int design_navigation_menu_item = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int design_text_input_password_icon = 2130903079;
			
			// aapt resource value: 0x7f030030
			public const int mr_volume_control = 2130903088;
			
			// aapt resource value: 0x7f03002a
			public const int loadingprogress = 2130903082;
			
			// aapt resource value: 0x7f030028
			public const int loading = 2130903080;
			
			// aapt resource value: 0x7f030029
			public const int loadingimage = 2130903081;
			
			// aapt resource value: 0x7f030044
			public const int tabs = 2130903108;
			
			// aapt resource value: 0x7f030045
			public const int toolbar = 2130903109;
			
			// aapt resource value: 0x7f030046
			public const int tooltip = 2130903110;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f050002
			public const int dtmf9 = 2131230722;
			
			// aapt resource value: 0x7f050001
			public const int dtmf1 = 2131230721;
			
			// aapt resource value: 0x7f050003
			public const int short_double_high = 2131230723;
			
			// aapt resource value: 0x7f050004
			public const int short_double_low = 2131230724;
			
			// aapt resource value: 0x7f050000
			public const int begin_record = 2131230720;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f070031
			public const int abc_font_family_subhead_material = 2131427377;
			
			// aapt resource value: 0x7f070003
			public const int mr_cast_button_disconnected = 2131427331;
			
			// aapt resource value: 0x7f070006
			public const int mr_controller_album_art = 2131427334;
			
			// aapt resource value: 0x7f070007
			public const int mr_controller_casting_screen = 2131427335;
			
			// aapt resource value: 0x7f070001
			public const int mr_cast_button_connected = 2131427329;
			
			// aapt resource value: 0x7f070002
			public const int mr_cast_button_connecting = 2131427330;
			
			// aapt resource value: 0x7f070008
			public const int mr_controller_close_description = 2131427336;
			
			// aapt resource value: 0x7f07000a
			public const int mr_controller_disconnect = 2131427338;
			
			// aapt resource value: 0x7f070004
			public const int mr_chooser_searching = 2131427332;
			
			// aapt resource value: 0x7f070005
			public const int mr_chooser_title = 2131427333;
			
			// aapt resource value: 0x7f070009
			public const int mr_controller_collapse_group = 2131427337;
			
			// aapt resource value: 0x7f07000b
			public const int mr_controller_expand_group = 2131427339;
			
			// aapt resource value: 0x7f07000e
			public const int mr_controller_pause = 2131427342;
			
			// aapt resource value: 0x7f070010
			public const int mr_controller_stop = 2131427344;
			
			// aapt resource value: 0x7f07000c
			public const int mr_controller_no_info_available = 2131427340;
			
			// aapt resource value: 0x7f07000d
			public const int mr_controller_no_media_selected = 2131427341;
			
			// aapt resource value: 0x7f070011
			public const int mr_controller_stop_casting = 2131427345;
			
			// aapt resource value: 0x7f07000f
			public const int mr_controller_play = 2131427343;
			
			// aapt resource value: 0x7f070012
			public const int mr_controller_volume_slider = 2131427346;
			
			// aapt resource value: 0x7f070014
			public const int mr_user_route_category_name = 2131427348;
			
			// aapt resource value: 0x7f070013
			public const int mr_system_route_name = 2131427347;
			
			// aapt resource value: 0x7f070000
			public const int mr_button_content_description = 2131427328;
			
			// aapt resource value: 0x7f070015
			public const int abc_action_bar_home_description = 2131427349;
			
			// aapt resource value: 0x7f070016
			public const int abc_action_bar_up_description = 2131427350;
			
			// aapt resource value: 0x7f070017
			public const int abc_action_menu_overflow_description = 2131427351;
			
			// aapt resource value: 0x7f070018
			public const int abc_action_mode_done = 2131427352;
			
			// aapt resource value: 0x7f070019
			public const int abc_activity_chooser_view_see_all = 2131427353;
			
			// aapt resource value: 0x7f07001a
			public const int abc_activitychooserview_choose_application = 2131427354;
			
			// aapt resource value: 0x7f07001b
			public const int abc_capital_off = 2131427355;
			
			// aapt resource value: 0x7f07001c
			public const int abc_capital_on = 2131427356;
			
			// aapt resource value: 0x7f070027
			public const int abc_font_family_body_1_material = 2131427367;
			
			// aapt resource value: 0x7f070028
			public const int abc_font_family_body_2_material = 2131427368;
			
			// aapt resource value: 0x7f070029
			public const int abc_font_family_button_material = 2131427369;
			
			// aapt resource value: 0x7f07002a
			public const int abc_font_family_caption_material = 2131427370;
			
			// aapt resource value: 0x7f07002b
			public const int abc_font_family_display_1_material = 2131427371;
			
			// aapt resource value: 0x7f07002c
			public const int abc_font_family_display_2_material = 2131427372;
			
			// aapt resource value: 0x7f07002d
			public const int abc_font_family_display_3_material = 2131427373;
			
			// aapt resource value: 0x7f07002e
			public const int abc_font_family_display_4_material = 2131427374;
			
			// aapt resource value: 0x7f07002f
			public const int abc_font_family_headline_material = 2131427375;
			
			// aapt resource value: 0x7f070030
			public const int abc_font_family_menu_material = 2131427376;
			
			// aapt resource value: 0x7f07001d
			public const int abc_search_hint = 2131427357;
			
			// aapt resource value: 0x7f07001e
			public const int abc_searchview_description_clear = 2131427358;
			
			// aapt resource value: 0x7f07001f
			public const int abc_searchview_description_query = 2131427359;
			
			// aapt resource value: 0x7f070020
			public const int abc_searchview_description_search = 2131427360;
			
			// aapt resource value: 0x7f070021
			public const int abc_searchview_description_submit = 2131427361;
			
			// aapt resource value: 0x7f070022
			public const int abc_searchview_description_voice = 2131427362;
			
			// aapt resource value: 0x7f070023
			public const int abc_shareactionprovider_share_with = 2131427363;
			
			// aapt resource value: 0x7f070024
			public const int abc_shareactionprovider_share_with_application = 2131427364;
			
			// aapt resource value: 0x7f070025
			public const int abc_toolbar_collapse_description = 2131427365;
			
			// aapt resource value: 0x7f070032
			public const int abc_font_family_title_material = 2131427378;
			
			// aapt resource value: 0x7f070026
			public const int search_menu_title = 2131427366;
			
			// aapt resource value: 0x7f070033
			public const int appbar_scrolling_view_behavior = 2131427379;
			
			// aapt resource value: 0x7f070034
			public const int bottom_sheet_behavior = 2131427380;
			
			// aapt resource value: 0x7f070035
			public const int character_counter_pattern = 2131427381;
			
			// aapt resource value: 0x7f070037
			public const int path_password_eye = 2131427383;
			
			// aapt resource value: 0x7f070038
			public const int path_password_eye_mask_strike_through = 2131427384;
			
			// aapt resource value: 0x7f070039
			public const int path_password_eye_mask_visible = 2131427385;
			
			// aapt resource value: 0x7f07003a
			public const int path_password_strike_through = 2131427386;
			
			// aapt resource value: 0x7f07003d
			public const int ApplicationName = 2131427389;
			
			// aapt resource value: 0x7f070036
			public const int password_toggle_content_description = 2131427382;
			
			// aapt resource value: 0x7f07003c
			public const int Hello = 2131427388;

			// aapt resource value: 0x7f07003b
			public const int status_bar_notification_info_overflow = 2131427387;
			
			// aapt resource value: 0x7f07003e
			public const int library_name = 2131427390;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
