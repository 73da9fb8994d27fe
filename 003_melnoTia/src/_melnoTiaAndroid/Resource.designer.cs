#pragma warning disable 1591

namespace _melnoTiaAndroid
{
	public partial class Resource
	{
		
		public class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int abc_ab_share_pack_mtrl_alpha = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int abc_action_bar_item_background_material = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int abc_btn_borderless_material = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int abc_btn_check_material = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int abc_btn_check_to_on_mtrl_000 = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int abc_btn_check_to_on_mtrl_015 = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int abc_btn_colored_material = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int abc_btn_default_mtrl_shape = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int abc_btn_radio_material = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int abc_btn_radio_to_on_mtrl_000 = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int abc_btn_radio_to_on_mtrl_015 = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int abc_btn_switch_to_on_mtrl_00001 = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int abc_btn_switch_to_on_mtrl_00012 = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int abc_cab_background_internal_bg = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int abc_cab_background_top_material = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int abc_cab_background_top_mtrl_alpha = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int abc_control_background_material = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int abc_dialog_material_background = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int abc_edit_text_material = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int abc_ic_ab_back_material = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int abc_ic_arrow_drop_right_black_24dp = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int abc_ic_clear_material = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int abc_ic_commit_search_api_mtrl_alpha = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int abc_ic_go_search_api_material = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int abc_ic_menu_copy_mtrl_am_alpha = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int abc_ic_menu_cut_mtrl_alpha = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int abc_ic_menu_overflow_material = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int abc_ic_menu_paste_mtrl_am_alpha = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int abc_ic_menu_selectall_mtrl_alpha = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int abc_ic_menu_share_mtrl_alpha = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int abc_ic_search_api_material = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int abc_ic_star_black_16dp = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int abc_ic_star_black_36dp = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int abc_ic_star_black_48dp = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int abc_ic_star_half_black_16dp = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int abc_ic_star_half_black_36dp = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int abc_ic_star_half_black_48dp = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int abc_ic_voice_search_api_material = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int abc_item_background_holo_dark = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int abc_item_background_holo_light = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int abc_list_divider_mtrl_alpha = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int abc_list_focused_holo = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int abc_list_longpressed_holo = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int abc_list_pressed_holo_dark = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int abc_list_pressed_holo_light = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int abc_list_selector_background_transition_holo_dark = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int abc_list_selector_background_transition_holo_light = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int abc_list_selector_disabled_holo_dark = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int abc_list_selector_disabled_holo_light = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int abc_list_selector_holo_dark = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int abc_list_selector_holo_light = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int abc_menu_hardkey_panel_mtrl_mult = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int abc_popup_background_mtrl_mult = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int abc_ratingbar_indicator_material = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int abc_ratingbar_material = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int abc_ratingbar_small_material = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int abc_scrubber_control_off_mtrl_alpha = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int abc_scrubber_primary_mtrl_alpha = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int abc_scrubber_track_mtrl_alpha = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int abc_seekbar_thumb_material = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int abc_seekbar_tick_mark_material = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int abc_seekbar_track_material = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int abc_spinner_mtrl_am_alpha = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int abc_spinner_textfield_background_material = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int abc_switch_thumb_material = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int abc_switch_track_mtrl_alpha = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int abc_tab_indicator_material = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int abc_tab_indicator_mtrl_alpha = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int abc_text_cursor_material = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int abc_text_select_handle_left_mtrl_dark = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int abc_text_select_handle_left_mtrl_light = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int abc_text_select_handle_middle_mtrl_dark = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int abc_text_select_handle_middle_mtrl_light = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int abc_text_select_handle_right_mtrl_dark = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int abc_text_select_handle_right_mtrl_light = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int abc_textfield_activated_mtrl_alpha = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int abc_textfield_default_mtrl_alpha = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int abc_textfield_search_activated_mtrl_alpha = 2130837583;
			
			// aapt resource value: 0x7f020050
			public const int abc_textfield_search_default_mtrl_alpha = 2130837584;
			
			// aapt resource value: 0x7f020051
			public const int abc_textfield_search_material = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int abc_vector_test = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int advance = 2130837587;
			
			// aapt resource value: 0x7f020054
			public const int AreaChart = 2130837588;
			
			// aapt resource value: 0x7f020055
			public const int arrow = 2130837589;
			
			// aapt resource value: 0x7f020056
			public const int avd_hide_password = 2130837590;
			
			// aapt resource value: 0x7f020181
			public const int avd_hide_password_1 = 2130837889;
			
			// aapt resource value: 0x7f020182
			public const int avd_hide_password_2 = 2130837890;
			
			// aapt resource value: 0x7f020183
			public const int avd_hide_password_3 = 2130837891;
			
			// aapt resource value: 0x7f020057
			public const int avd_show_password = 2130837591;
			
			// aapt resource value: 0x7f020184
			public const int avd_show_password_1 = 2130837892;
			
			// aapt resource value: 0x7f020185
			public const int avd_show_password_2 = 2130837893;
			
			// aapt resource value: 0x7f020186
			public const int avd_show_password_3 = 2130837894;
			
			// aapt resource value: 0x7f020058
			public const int bt_advance = 2130837592;
			
			// aapt resource value: 0x7f020059
			public const int bt_advance_highlight = 2130837593;
			
			// aapt resource value: 0x7f02005a
			public const int bt_retard = 2130837594;
			
			// aapt resource value: 0x7f02005b
			public const int bt_retard_highlight = 2130837595;
			
			// aapt resource value: 0x7f02005c
			public const int clock0 = 2130837596;
			
			// aapt resource value: 0x7f02005d
			public const int clock1 = 2130837597;
			
			// aapt resource value: 0x7f02005e
			public const int clock2 = 2130837598;
			
			// aapt resource value: 0x7f02005f
			public const int clock3 = 2130837599;
			
			// aapt resource value: 0x7f020060
			public const int clock4 = 2130837600;
			
			// aapt resource value: 0x7f020061
			public const int clock5 = 2130837601;
			
			// aapt resource value: 0x7f020062
			public const int clock6 = 2130837602;
			
			// aapt resource value: 0x7f020063
			public const int clock7 = 2130837603;
			
			// aapt resource value: 0x7f020064
			public const int clock8 = 2130837604;
			
			// aapt resource value: 0x7f020065
			public const int clock9 = 2130837605;
			
			// aapt resource value: 0x7f020066
			public const int clock_colon = 2130837606;
			
			// aapt resource value: 0x7f020067
			public const int clock_dimm = 2130837607;
			
			// aapt resource value: 0x7f020068
			public const int connected = 2130837608;
			
			// aapt resource value: 0x7f020069
			public const int curve = 2130837609;
			
			// aapt resource value: 0x7f02006a
			public const int curve_copy = 2130837610;
			
			// aapt resource value: 0x7f02006b
			public const int curve_create = 2130837611;
			
			// aapt resource value: 0x7f02006c
			public const int curve_delete = 2130837612;
			
			// aapt resource value: 0x7f02006d
			public const int curve_list = 2130837613;
			
			// aapt resource value: 0x7f02006e
			public const int curve_open = 2130837614;
			
			// aapt resource value: 0x7f02006f
			public const int curve_read = 2130837615;
			
			// aapt resource value: 0x7f020070
			public const int curve_save = 2130837616;
			
			// aapt resource value: 0x7f020071
			public const int curve_share = 2130837617;
			
			// aapt resource value: 0x7f020072
			public const int curve_write = 2130837618;
			
			// aapt resource value: 0x7f020073
			public const int curvefile_author = 2130837619;
			
			// aapt resource value: 0x7f020074
			public const int curvefile_brand = 2130837620;
			
			// aapt resource value: 0x7f020075
			public const int curvefile_comments = 2130837621;
			
			// aapt resource value: 0x7f020076
			public const int curvefile_engine = 2130837622;
			
			// aapt resource value: 0x7f020077
			public const int curvefile_filename = 2130837623;
			
			// aapt resource value: 0x7f020078
			public const int curvefile_model = 2130837624;
			
			// aapt resource value: 0x7f020079
			public const int design_bottom_navigation_item_background = 2130837625;
			
			// aapt resource value: 0x7f02007a
			public const int design_fab_background = 2130837626;
			
			// aapt resource value: 0x7f02007b
			public const int design_ic_visibility = 2130837627;
			
			// aapt resource value: 0x7f02007c
			public const int design_ic_visibility_off = 2130837628;
			
			// aapt resource value: 0x7f02007d
			public const int design_password_eye = 2130837629;
			
			// aapt resource value: 0x7f02007e
			public const int design_snackbar_background = 2130837630;
			
			// aapt resource value: 0x7f02007f
			public const int disconnected = 2130837631;
			
			// aapt resource value: 0x7f020080
			public const int gps0 = 2130837632;
			
			// aapt resource value: 0x7f020081
			public const int gps1 = 2130837633;
			
			// aapt resource value: 0x7f020082
			public const int gps2 = 2130837634;
			
			// aapt resource value: 0x7f020083
			public const int gps3 = 2130837635;
			
			// aapt resource value: 0x7f020084
			public const int gps4 = 2130837636;
			
			// aapt resource value: 0x7f020085
			public const int gps5 = 2130837637;
			
			// aapt resource value: 0x7f020086
			public const int gps6 = 2130837638;
			
			// aapt resource value: 0x7f020087
			public const int gps7 = 2130837639;
			
			// aapt resource value: 0x7f020088
			public const int gps8 = 2130837640;
			
			// aapt resource value: 0x7f020089
			public const int gps9 = 2130837641;
			
			// aapt resource value: 0x7f02008a
			public const int gpsOff = 2130837642;
			
			// aapt resource value: 0x7f02008b
			public const int ic_audiotrack_dark = 2130837643;
			
			// aapt resource value: 0x7f02008c
			public const int ic_audiotrack_light = 2130837644;
			
			// aapt resource value: 0x7f02008d
			public const int ic_dialog_close_dark = 2130837645;
			
			// aapt resource value: 0x7f02008e
			public const int ic_dialog_close_light = 2130837646;
			
			// aapt resource value: 0x7f02008f
			public const int ic_errorstatus = 2130837647;
			
			// aapt resource value: 0x7f020090
			public const int ic_group_collapse_00 = 2130837648;
			
			// aapt resource value: 0x7f020091
			public const int ic_group_collapse_01 = 2130837649;
			
			// aapt resource value: 0x7f020092
			public const int ic_group_collapse_02 = 2130837650;
			
			// aapt resource value: 0x7f020093
			public const int ic_group_collapse_03 = 2130837651;
			
			// aapt resource value: 0x7f020094
			public const int ic_group_collapse_04 = 2130837652;
			
			// aapt resource value: 0x7f020095
			public const int ic_group_collapse_05 = 2130837653;
			
			// aapt resource value: 0x7f020096
			public const int ic_group_collapse_06 = 2130837654;
			
			// aapt resource value: 0x7f020097
			public const int ic_group_collapse_07 = 2130837655;
			
			// aapt resource value: 0x7f020098
			public const int ic_group_collapse_08 = 2130837656;
			
			// aapt resource value: 0x7f020099
			public const int ic_group_collapse_09 = 2130837657;
			
			// aapt resource value: 0x7f02009a
			public const int ic_group_collapse_10 = 2130837658;
			
			// aapt resource value: 0x7f02009b
			public const int ic_group_collapse_11 = 2130837659;
			
			// aapt resource value: 0x7f02009c
			public const int ic_group_collapse_12 = 2130837660;
			
			// aapt resource value: 0x7f02009d
			public const int ic_group_collapse_13 = 2130837661;
			
			// aapt resource value: 0x7f02009e
			public const int ic_group_collapse_14 = 2130837662;
			
			// aapt resource value: 0x7f02009f
			public const int ic_group_collapse_15 = 2130837663;
			
			// aapt resource value: 0x7f0200a0
			public const int ic_group_expand_00 = 2130837664;
			
			// aapt resource value: 0x7f0200a1
			public const int ic_group_expand_01 = 2130837665;
			
			// aapt resource value: 0x7f0200a2
			public const int ic_group_expand_02 = 2130837666;
			
			// aapt resource value: 0x7f0200a3
			public const int ic_group_expand_03 = 2130837667;
			
			// aapt resource value: 0x7f0200a4
			public const int ic_group_expand_04 = 2130837668;
			
			// aapt resource value: 0x7f0200a5
			public const int ic_group_expand_05 = 2130837669;
			
			// aapt resource value: 0x7f0200a6
			public const int ic_group_expand_06 = 2130837670;
			
			// aapt resource value: 0x7f0200a7
			public const int ic_group_expand_07 = 2130837671;
			
			// aapt resource value: 0x7f0200a8
			public const int ic_group_expand_08 = 2130837672;
			
			// aapt resource value: 0x7f0200a9
			public const int ic_group_expand_09 = 2130837673;
			
			// aapt resource value: 0x7f0200aa
			public const int ic_group_expand_10 = 2130837674;
			
			// aapt resource value: 0x7f0200ab
			public const int ic_group_expand_11 = 2130837675;
			
			// aapt resource value: 0x7f0200ac
			public const int ic_group_expand_12 = 2130837676;
			
			// aapt resource value: 0x7f0200ad
			public const int ic_group_expand_13 = 2130837677;
			
			// aapt resource value: 0x7f0200ae
			public const int ic_group_expand_14 = 2130837678;
			
			// aapt resource value: 0x7f0200af
			public const int ic_group_expand_15 = 2130837679;
			
			// aapt resource value: 0x7f0200b0
			public const int ic_launcher = 2130837680;
			
			// aapt resource value: 0x7f0200b1
			public const int ic_media_pause_dark = 2130837681;
			
			// aapt resource value: 0x7f0200b2
			public const int ic_media_pause_light = 2130837682;
			
			// aapt resource value: 0x7f0200b3
			public const int ic_media_play_dark = 2130837683;
			
			// aapt resource value: 0x7f0200b4
			public const int ic_media_play_light = 2130837684;
			
			// aapt resource value: 0x7f0200b5
			public const int ic_media_stop_dark = 2130837685;
			
			// aapt resource value: 0x7f0200b6
			public const int ic_media_stop_light = 2130837686;
			
			// aapt resource value: 0x7f0200b7
			public const int ic_mr_button_connected_00_dark = 2130837687;
			
			// aapt resource value: 0x7f0200b8
			public const int ic_mr_button_connected_00_light = 2130837688;
			
			// aapt resource value: 0x7f0200b9
			public const int ic_mr_button_connected_01_dark = 2130837689;
			
			// aapt resource value: 0x7f0200ba
			public const int ic_mr_button_connected_01_light = 2130837690;
			
			// aapt resource value: 0x7f0200bb
			public const int ic_mr_button_connected_02_dark = 2130837691;
			
			// aapt resource value: 0x7f0200bc
			public const int ic_mr_button_connected_02_light = 2130837692;
			
			// aapt resource value: 0x7f0200bd
			public const int ic_mr_button_connected_03_dark = 2130837693;
			
			// aapt resource value: 0x7f0200be
			public const int ic_mr_button_connected_03_light = 2130837694;
			
			// aapt resource value: 0x7f0200bf
			public const int ic_mr_button_connected_04_dark = 2130837695;
			
			// aapt resource value: 0x7f0200c0
			public const int ic_mr_button_connected_04_light = 2130837696;
			
			// aapt resource value: 0x7f0200c1
			public const int ic_mr_button_connected_05_dark = 2130837697;
			
			// aapt resource value: 0x7f0200c2
			public const int ic_mr_button_connected_05_light = 2130837698;
			
			// aapt resource value: 0x7f0200c3
			public const int ic_mr_button_connected_06_dark = 2130837699;
			
			// aapt resource value: 0x7f0200c4
			public const int ic_mr_button_connected_06_light = 2130837700;
			
			// aapt resource value: 0x7f0200c5
			public const int ic_mr_button_connected_07_dark = 2130837701;
			
			// aapt resource value: 0x7f0200c6
			public const int ic_mr_button_connected_07_light = 2130837702;
			
			// aapt resource value: 0x7f0200c7
			public const int ic_mr_button_connected_08_dark = 2130837703;
			
			// aapt resource value: 0x7f0200c8
			public const int ic_mr_button_connected_08_light = 2130837704;
			
			// aapt resource value: 0x7f0200c9
			public const int ic_mr_button_connected_09_dark = 2130837705;
			
			// aapt resource value: 0x7f0200ca
			public const int ic_mr_button_connected_09_light = 2130837706;
			
			// aapt resource value: 0x7f0200cb
			public const int ic_mr_button_connected_10_dark = 2130837707;
			
			// aapt resource value: 0x7f0200cc
			public const int ic_mr_button_connected_10_light = 2130837708;
			
			// aapt resource value: 0x7f0200cd
			public const int ic_mr_button_connected_11_dark = 2130837709;
			
			// aapt resource value: 0x7f0200ce
			public const int ic_mr_button_connected_11_light = 2130837710;
			
			// aapt resource value: 0x7f0200cf
			public const int ic_mr_button_connected_12_dark = 2130837711;
			
			// aapt resource value: 0x7f0200d0
			public const int ic_mr_button_connected_12_light = 2130837712;
			
			// aapt resource value: 0x7f0200d1
			public const int ic_mr_button_connected_13_dark = 2130837713;
			
			// aapt resource value: 0x7f0200d2
			public const int ic_mr_button_connected_13_light = 2130837714;
			
			// aapt resource value: 0x7f0200d3
			public const int ic_mr_button_connected_14_dark = 2130837715;
			
			// aapt resource value: 0x7f0200d4
			public const int ic_mr_button_connected_14_light = 2130837716;
			
			// aapt resource value: 0x7f0200d5
			public const int ic_mr_button_connected_15_dark = 2130837717;
			
			// aapt resource value: 0x7f0200d6
			public const int ic_mr_button_connected_15_light = 2130837718;
			
			// aapt resource value: 0x7f0200d7
			public const int ic_mr_button_connected_16_dark = 2130837719;
			
			// aapt resource value: 0x7f0200d8
			public const int ic_mr_button_connected_16_light = 2130837720;
			
			// aapt resource value: 0x7f0200d9
			public const int ic_mr_button_connected_17_dark = 2130837721;
			
			// aapt resource value: 0x7f0200da
			public const int ic_mr_button_connected_17_light = 2130837722;
			
			// aapt resource value: 0x7f0200db
			public const int ic_mr_button_connected_18_dark = 2130837723;
			
			// aapt resource value: 0x7f0200dc
			public const int ic_mr_button_connected_18_light = 2130837724;
			
			// aapt resource value: 0x7f0200dd
			public const int ic_mr_button_connected_19_dark = 2130837725;
			
			// aapt resource value: 0x7f0200de
			public const int ic_mr_button_connected_19_light = 2130837726;
			
			// aapt resource value: 0x7f0200df
			public const int ic_mr_button_connected_20_dark = 2130837727;
			
			// aapt resource value: 0x7f0200e0
			public const int ic_mr_button_connected_20_light = 2130837728;
			
			// aapt resource value: 0x7f0200e1
			public const int ic_mr_button_connected_21_dark = 2130837729;
			
			// aapt resource value: 0x7f0200e2
			public const int ic_mr_button_connected_21_light = 2130837730;
			
			// aapt resource value: 0x7f0200e3
			public const int ic_mr_button_connected_22_dark = 2130837731;
			
			// aapt resource value: 0x7f0200e4
			public const int ic_mr_button_connected_22_light = 2130837732;
			
			// aapt resource value: 0x7f0200e5
			public const int ic_mr_button_connected_23_dark = 2130837733;
			
			// aapt resource value: 0x7f0200e6
			public const int ic_mr_button_connected_23_light = 2130837734;
			
			// aapt resource value: 0x7f0200e7
			public const int ic_mr_button_connected_24_dark = 2130837735;
			
			// aapt resource value: 0x7f0200e8
			public const int ic_mr_button_connected_24_light = 2130837736;
			
			// aapt resource value: 0x7f0200e9
			public const int ic_mr_button_connected_25_dark = 2130837737;
			
			// aapt resource value: 0x7f0200ea
			public const int ic_mr_button_connected_25_light = 2130837738;
			
			// aapt resource value: 0x7f0200eb
			public const int ic_mr_button_connected_26_dark = 2130837739;
			
			// aapt resource value: 0x7f0200ec
			public const int ic_mr_button_connected_26_light = 2130837740;
			
			// aapt resource value: 0x7f0200ed
			public const int ic_mr_button_connected_27_dark = 2130837741;
			
			// aapt resource value: 0x7f0200ee
			public const int ic_mr_button_connected_27_light = 2130837742;
			
			// aapt resource value: 0x7f0200ef
			public const int ic_mr_button_connected_28_dark = 2130837743;
			
			// aapt resource value: 0x7f0200f0
			public const int ic_mr_button_connected_28_light = 2130837744;
			
			// aapt resource value: 0x7f0200f1
			public const int ic_mr_button_connected_29_dark = 2130837745;
			
			// aapt resource value: 0x7f0200f2
			public const int ic_mr_button_connected_29_light = 2130837746;
			
			// aapt resource value: 0x7f0200f3
			public const int ic_mr_button_connected_30_dark = 2130837747;
			
			// aapt resource value: 0x7f0200f4
			public const int ic_mr_button_connected_30_light = 2130837748;
			
			// aapt resource value: 0x7f0200f5
			public const int ic_mr_button_connecting_00_dark = 2130837749;
			
			// aapt resource value: 0x7f0200f6
			public const int ic_mr_button_connecting_00_light = 2130837750;
			
			// aapt resource value: 0x7f0200f7
			public const int ic_mr_button_connecting_01_dark = 2130837751;
			
			// aapt resource value: 0x7f0200f8
			public const int ic_mr_button_connecting_01_light = 2130837752;
			
			// aapt resource value: 0x7f0200f9
			public const int ic_mr_button_connecting_02_dark = 2130837753;
			
			// aapt resource value: 0x7f0200fa
			public const int ic_mr_button_connecting_02_light = 2130837754;
			
			// aapt resource value: 0x7f0200fb
			public const int ic_mr_button_connecting_03_dark = 2130837755;
			
			// aapt resource value: 0x7f0200fc
			public const int ic_mr_button_connecting_03_light = 2130837756;
			
			// aapt resource value: 0x7f0200fd
			public const int ic_mr_button_connecting_04_dark = 2130837757;
			
			// aapt resource value: 0x7f0200fe
			public const int ic_mr_button_connecting_04_light = 2130837758;
			
			// aapt resource value: 0x7f0200ff
			public const int ic_mr_button_connecting_05_dark = 2130837759;
			
			// aapt resource value: 0x7f020100
			public const int ic_mr_button_connecting_05_light = 2130837760;
			
			// aapt resource value: 0x7f020101
			public const int ic_mr_button_connecting_06_dark = 2130837761;
			
			// aapt resource value: 0x7f020102
			public const int ic_mr_button_connecting_06_light = 2130837762;
			
			// aapt resource value: 0x7f020103
			public const int ic_mr_button_connecting_07_dark = 2130837763;
			
			// aapt resource value: 0x7f020104
			public const int ic_mr_button_connecting_07_light = 2130837764;
			
			// aapt resource value: 0x7f020105
			public const int ic_mr_button_connecting_08_dark = 2130837765;
			
			// aapt resource value: 0x7f020106
			public const int ic_mr_button_connecting_08_light = 2130837766;
			
			// aapt resource value: 0x7f020107
			public const int ic_mr_button_connecting_09_dark = 2130837767;
			
			// aapt resource value: 0x7f020108
			public const int ic_mr_button_connecting_09_light = 2130837768;
			
			// aapt resource value: 0x7f020109
			public const int ic_mr_button_connecting_10_dark = 2130837769;
			
			// aapt resource value: 0x7f02010a
			public const int ic_mr_button_connecting_10_light = 2130837770;
			
			// aapt resource value: 0x7f02010b
			public const int ic_mr_button_connecting_11_dark = 2130837771;
			
			// aapt resource value: 0x7f02010c
			public const int ic_mr_button_connecting_11_light = 2130837772;
			
			// aapt resource value: 0x7f02010d
			public const int ic_mr_button_connecting_12_dark = 2130837773;
			
			// aapt resource value: 0x7f02010e
			public const int ic_mr_button_connecting_12_light = 2130837774;
			
			// aapt resource value: 0x7f02010f
			public const int ic_mr_button_connecting_13_dark = 2130837775;
			
			// aapt resource value: 0x7f020110
			public const int ic_mr_button_connecting_13_light = 2130837776;
			
			// aapt resource value: 0x7f020111
			public const int ic_mr_button_connecting_14_dark = 2130837777;
			
			// aapt resource value: 0x7f020112
			public const int ic_mr_button_connecting_14_light = 2130837778;
			
			// aapt resource value: 0x7f020113
			public const int ic_mr_button_connecting_15_dark = 2130837779;
			
			// aapt resource value: 0x7f020114
			public const int ic_mr_button_connecting_15_light = 2130837780;
			
			// aapt resource value: 0x7f020115
			public const int ic_mr_button_connecting_16_dark = 2130837781;
			
			// aapt resource value: 0x7f020116
			public const int ic_mr_button_connecting_16_light = 2130837782;
			
			// aapt resource value: 0x7f020117
			public const int ic_mr_button_connecting_17_dark = 2130837783;
			
			// aapt resource value: 0x7f020118
			public const int ic_mr_button_connecting_17_light = 2130837784;
			
			// aapt resource value: 0x7f020119
			public const int ic_mr_button_connecting_18_dark = 2130837785;
			
			// aapt resource value: 0x7f02011a
			public const int ic_mr_button_connecting_18_light = 2130837786;
			
			// aapt resource value: 0x7f02011b
			public const int ic_mr_button_connecting_19_dark = 2130837787;
			
			// aapt resource value: 0x7f02011c
			public const int ic_mr_button_connecting_19_light = 2130837788;
			
			// aapt resource value: 0x7f02011d
			public const int ic_mr_button_connecting_20_dark = 2130837789;
			
			// aapt resource value: 0x7f02011e
			public const int ic_mr_button_connecting_20_light = 2130837790;
			
			// aapt resource value: 0x7f02011f
			public const int ic_mr_button_connecting_21_dark = 2130837791;
			
			// aapt resource value: 0x7f020120
			public const int ic_mr_button_connecting_21_light = 2130837792;
			
			// aapt resource value: 0x7f020121
			public const int ic_mr_button_connecting_22_dark = 2130837793;
			
			// aapt resource value: 0x7f020122
			public const int ic_mr_button_connecting_22_light = 2130837794;
			
			// aapt resource value: 0x7f020123
			public const int ic_mr_button_connecting_23_dark = 2130837795;
			
			// aapt resource value: 0x7f020124
			public const int ic_mr_button_connecting_23_light = 2130837796;
			
			// aapt resource value: 0x7f020125
			public const int ic_mr_button_connecting_24_dark = 2130837797;
			
			// aapt resource value: 0x7f020126
			public const int ic_mr_button_connecting_24_light = 2130837798;
			
			// aapt resource value: 0x7f020127
			public const int ic_mr_button_connecting_25_dark = 2130837799;
			
			// aapt resource value: 0x7f020128
			public const int ic_mr_button_connecting_25_light = 2130837800;
			
			// aapt resource value: 0x7f020129
			public const int ic_mr_button_connecting_26_dark = 2130837801;
			
			// aapt resource value: 0x7f02012a
			public const int ic_mr_button_connecting_26_light = 2130837802;
			
			// aapt resource value: 0x7f02012b
			public const int ic_mr_button_connecting_27_dark = 2130837803;
			
			// aapt resource value: 0x7f02012c
			public const int ic_mr_button_connecting_27_light = 2130837804;
			
			// aapt resource value: 0x7f02012d
			public const int ic_mr_button_connecting_28_dark = 2130837805;
			
			// aapt resource value: 0x7f02012e
			public const int ic_mr_button_connecting_28_light = 2130837806;
			
			// aapt resource value: 0x7f02012f
			public const int ic_mr_button_connecting_29_dark = 2130837807;
			
			// aapt resource value: 0x7f020130
			public const int ic_mr_button_connecting_29_light = 2130837808;
			
			// aapt resource value: 0x7f020131
			public const int ic_mr_button_connecting_30_dark = 2130837809;
			
			// aapt resource value: 0x7f020132
			public const int ic_mr_button_connecting_30_light = 2130837810;
			
			// aapt resource value: 0x7f020133
			public const int ic_mr_button_disabled_dark = 2130837811;
			
			// aapt resource value: 0x7f020134
			public const int ic_mr_button_disabled_light = 2130837812;
			
			// aapt resource value: 0x7f020135
			public const int ic_mr_button_disconnected_dark = 2130837813;
			
			// aapt resource value: 0x7f020136
			public const int ic_mr_button_disconnected_light = 2130837814;
			
			// aapt resource value: 0x7f020137
			public const int ic_mr_button_grey = 2130837815;
			
			// aapt resource value: 0x7f020138
			public const int ic_successstatus = 2130837816;
			
			// aapt resource value: 0x7f020139
			public const int ic_vol_type_speaker_dark = 2130837817;
			
			// aapt resource value: 0x7f02013a
			public const int ic_vol_type_speaker_group_dark = 2130837818;
			
			// aapt resource value: 0x7f02013b
			public const int ic_vol_type_speaker_group_light = 2130837819;
			
			// aapt resource value: 0x7f02013c
			public const int ic_vol_type_speaker_light = 2130837820;
			
			// aapt resource value: 0x7f02013d
			public const int ic_vol_type_tv_dark = 2130837821;
			
			// aapt resource value: 0x7f02013e
			public const int ic_vol_type_tv_light = 2130837822;
			
			// aapt resource value: 0x7f02013f
			public const int icon_dashboard = 2130837823;
			
			// aapt resource value: 0x7f020140
			public const int icon_search = 2130837824;
			
			// aapt resource value: 0x7f020141
			public const int icon_settings = 2130837825;
			
			// aapt resource value: 0x7f020142
			public const int icon_tuning = 2130837826;
			
			// aapt resource value: 0x7f020143
			public const int map_bar = 2130837827;
			
			// aapt resource value: 0x7f020144
			public const int map_psi = 2130837828;
			
			// aapt resource value: 0x7f020145
			public const int mr_button_connected_dark = 2130837829;
			
			// aapt resource value: 0x7f020146
			public const int mr_button_connected_light = 2130837830;
			
			// aapt resource value: 0x7f020147
			public const int mr_button_connecting_dark = 2130837831;
			
			// aapt resource value: 0x7f020148
			public const int mr_button_connecting_light = 2130837832;
			
			// aapt resource value: 0x7f020149
			public const int mr_button_dark = 2130837833;
			
			// aapt resource value: 0x7f02014a
			public const int mr_button_light = 2130837834;
			
			// aapt resource value: 0x7f02014b
			public const int mr_dialog_close_dark = 2130837835;
			
			// aapt resource value: 0x7f02014c
			public const int mr_dialog_close_light = 2130837836;
			
			// aapt resource value: 0x7f02014d
			public const int mr_dialog_material_background_dark = 2130837837;
			
			// aapt resource value: 0x7f02014e
			public const int mr_dialog_material_background_light = 2130837838;
			
			// aapt resource value: 0x7f02014f
			public const int mr_group_collapse = 2130837839;
			
			// aapt resource value: 0x7f020150
			public const int mr_group_expand = 2130837840;
			
			// aapt resource value: 0x7f020151
			public const int mr_media_pause_dark = 2130837841;
			
			// aapt resource value: 0x7f020152
			public const int mr_media_pause_light = 2130837842;
			
			// aapt resource value: 0x7f020153
			public const int mr_media_play_dark = 2130837843;
			
			// aapt resource value: 0x7f020154
			public const int mr_media_play_light = 2130837844;
			
			// aapt resource value: 0x7f020155
			public const int mr_media_stop_dark = 2130837845;
			
			// aapt resource value: 0x7f020156
			public const int mr_media_stop_light = 2130837846;
			
			// aapt resource value: 0x7f020157
			public const int mr_vol_type_audiotrack_dark = 2130837847;
			
			// aapt resource value: 0x7f020158
			public const int mr_vol_type_audiotrack_light = 2130837848;
			
			// aapt resource value: 0x7f020159
			public const int navigation_empty_icon = 2130837849;
			
			// aapt resource value: 0x7f02015a
			public const int needle_large = 2130837850;
			
			// aapt resource value: 0x7f02015b
			public const int needle_small = 2130837851;
			
			// aapt resource value: 0x7f02015c
			public const int notification_action_background = 2130837852;
			
			// aapt resource value: 0x7f02015d
			public const int notification_bg = 2130837853;
			
			// aapt resource value: 0x7f02015e
			public const int notification_bg_low = 2130837854;
			
			// aapt resource value: 0x7f02015f
			public const int notification_bg_low_normal = 2130837855;
			
			// aapt resource value: 0x7f020160
			public const int notification_bg_low_pressed = 2130837856;
			
			// aapt resource value: 0x7f020161
			public const int notification_bg_normal = 2130837857;
			
			// aapt resource value: 0x7f020162
			public const int notification_bg_normal_pressed = 2130837858;
			
			// aapt resource value: 0x7f020163
			public const int notification_icon_background = 2130837859;
			
			// aapt resource value: 0x7f02017f
			public const int notification_template_icon_bg = 2130837887;
			
			// aapt resource value: 0x7f020180
			public const int notification_template_icon_low_bg = 2130837888;
			
			// aapt resource value: 0x7f020164
			public const int notification_tile_bg = 2130837860;
			
			// aapt resource value: 0x7f020165
			public const int notify_panel_notification_icon_bg = 2130837861;
			
			// aapt resource value: 0x7f020166
			public const int roundedbg = 2130837862;
			
			// aapt resource value: 0x7f020167
			public const int roundedbgdark = 2130837863;
			
			// aapt resource value: 0x7f020168
			public const int rpm = 2130837864;
			
			// aapt resource value: 0x7f020169
			public const int rpm2 = 2130837865;
			
			// aapt resource value: 0x7f02016a
			public const int rpm_center_gps_imp_nd = 2130837866;
			
			// aapt resource value: 0x7f02016b
			public const int rpm_center_gps_imp_nd2 = 2130837867;
			
			// aapt resource value: 0x7f02016c
			public const int rpm_center_gps_nd = 2130837868;
			
			// aapt resource value: 0x7f02016d
			public const int rpm_center_gps_nd2 = 2130837869;
			
			// aapt resource value: 0x7f02016e
			public const int rpm_gps = 2130837870;
			
			// aapt resource value: 0x7f02016f
			public const int rpm_gps_imp = 2130837871;
			
			// aapt resource value: 0x7f020170
			public const int rpm_limit_off_transparent = 2130837872;
			
			// aapt resource value: 0x7f020171
			public const int rpm_limit_on_transparent = 2130837873;
			
			// aapt resource value: 0x7f020172
			public const int rpm_red = 2130837874;
			
			// aapt resource value: 0x7f020173
			public const int Settings = 2130837875;
			
			// aapt resource value: 0x7f020174
			public const int Speed = 2130837876;
			
			// aapt resource value: 0x7f020175
			public const int splash = 2130837877;
			
			// aapt resource value: 0x7f020176
			public const int temp_celsius = 2130837878;
			
			// aapt resource value: 0x7f020177
			public const int temp_fahrenheit = 2130837879;
			
			// aapt resource value: 0x7f020178
			public const int tooltip_frame_dark = 2130837880;
			
			// aapt resource value: 0x7f020179
			public const int tooltip_frame_light = 2130837881;
			
			// aapt resource value: 0x7f02017a
			public const int tune = 2130837882;
			
			// aapt resource value: 0x7f02017b
			public const int tune_background = 2130837883;
			
			// aapt resource value: 0x7f02017c
			public const int tune_highlight = 2130837884;
			
			// aapt resource value: 0x7f02017d
			public const int volt_amp_12v = 2130837885;
			
			// aapt resource value: 0x7f02017e
			public const int volt_amp_6v = 2130837886;
			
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
			
			// aapt resource value: 0x7f0a0032
			public const int ALT = 2131361842;
			
			// aapt resource value: 0x7f0a0033
			public const int CTRL = 2131361843;
			
			// aapt resource value: 0x7f0a0034
			public const int FUNCTION = 2131361844;
			
			// aapt resource value: 0x7f0a0035
			public const int META = 2131361845;
			
			// aapt resource value: 0x7f0a0036
			public const int SHIFT = 2131361846;
			
			// aapt resource value: 0x7f0a0037
			public const int SYM = 2131361847;
			
			// aapt resource value: 0x7f0a00ba
			public const int action0 = 2131361978;
			
			// aapt resource value: 0x7f0a007c
			public const int action_bar = 2131361916;
			
			// aapt resource value: 0x7f0a0001
			public const int action_bar_activity_content = 2131361793;
			
			// aapt resource value: 0x7f0a007b
			public const int action_bar_container = 2131361915;
			
			// aapt resource value: 0x7f0a0077
			public const int action_bar_root = 2131361911;
			
			// aapt resource value: 0x7f0a0002
			public const int action_bar_spinner = 2131361794;
			
			// aapt resource value: 0x7f0a005b
			public const int action_bar_subtitle = 2131361883;
			
			// aapt resource value: 0x7f0a005a
			public const int action_bar_title = 2131361882;
			
			// aapt resource value: 0x7f0a00b7
			public const int action_container = 2131361975;
			
			// aapt resource value: 0x7f0a007d
			public const int action_context_bar = 2131361917;
			
			// aapt resource value: 0x7f0a00be
			public const int action_divider = 2131361982;
			
			// aapt resource value: 0x7f0a00b8
			public const int action_image = 2131361976;
			
			// aapt resource value: 0x7f0a0003
			public const int action_menu_divider = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public const int action_menu_presenter = 2131361796;
			
			// aapt resource value: 0x7f0a0079
			public const int action_mode_bar = 2131361913;
			
			// aapt resource value: 0x7f0a0078
			public const int action_mode_bar_stub = 2131361912;
			
			// aapt resource value: 0x7f0a005c
			public const int action_mode_close_button = 2131361884;
			
			// aapt resource value: 0x7f0a00b9
			public const int action_text = 2131361977;
			
			// aapt resource value: 0x7f0a00c7
			public const int actions = 2131361991;
			
			// aapt resource value: 0x7f0a005d
			public const int activity_chooser_view_content = 2131361885;
			
			// aapt resource value: 0x7f0a0027
			public const int @add = 2131361831;
			
			// aapt resource value: 0x7f0a0070
			public const int alertTitle = 2131361904;
			
			// aapt resource value: 0x7f0a0052
			public const int all = 2131361874;
			
			// aapt resource value: 0x7f0a0038
			public const int always = 2131361848;
			
			// aapt resource value: 0x7f0a0056
			public const int @async = 2131361878;
			
			// aapt resource value: 0x7f0a0044
			public const int auto = 2131361860;
			
			// aapt resource value: 0x7f0a002f
			public const int beginning = 2131361839;
			
			// aapt resource value: 0x7f0a0057
			public const int blocking = 2131361879;
			
			// aapt resource value: 0x7f0a003d
			public const int bottom = 2131361853;
			
			// aapt resource value: 0x7f0a0063
			public const int buttonPanel = 2131361891;
			
			// aapt resource value: 0x7f0a00bb
			public const int cancel_action = 2131361979;
			
			// aapt resource value: 0x7f0a0045
			public const int center = 2131361861;
			
			// aapt resource value: 0x7f0a0046
			public const int center_horizontal = 2131361862;
			
			// aapt resource value: 0x7f0a0047
			public const int center_vertical = 2131361863;
			
			// aapt resource value: 0x7f0a0073
			public const int checkbox = 2131361907;
			
			// aapt resource value: 0x7f0a00c3
			public const int chronometer = 2131361987;
			
			// aapt resource value: 0x7f0a004e
			public const int clip_horizontal = 2131361870;
			
			// aapt resource value: 0x7f0a004f
			public const int clip_vertical = 2131361871;
			
			// aapt resource value: 0x7f0a0039
			public const int collapseActionView = 2131361849;
			
			// aapt resource value: 0x7f0a008d
			public const int container = 2131361933;
			
			// aapt resource value: 0x7f0a0066
			public const int contentPanel = 2131361894;
			
			// aapt resource value: 0x7f0a008e
			public const int coordinator = 2131361934;
			
			// aapt resource value: 0x7f0a006d
			public const int custom = 2131361901;
			
			// aapt resource value: 0x7f0a006c
			public const int customPanel = 2131361900;
			
			// aapt resource value: 0x7f0a007a
			public const int decor_content_parent = 2131361914;
			
			// aapt resource value: 0x7f0a0060
			public const int default_activity_button = 2131361888;
			
			// aapt resource value: 0x7f0a0090
			public const int design_bottom_sheet = 2131361936;
			
			// aapt resource value: 0x7f0a0097
			public const int design_menu_item_action_area = 2131361943;
			
			// aapt resource value: 0x7f0a0096
			public const int design_menu_item_action_area_stub = 2131361942;
			
			// aapt resource value: 0x7f0a0095
			public const int design_menu_item_text = 2131361941;
			
			// aapt resource value: 0x7f0a0094
			public const int design_navigation_view = 2131361940;
			
			// aapt resource value: 0x7f0a0020
			public const int disableHome = 2131361824;
			
			// aapt resource value: 0x7f0a007e
			public const int edit_query = 2131361918;
			
			// aapt resource value: 0x7f0a0030
			public const int end = 2131361840;
			
			// aapt resource value: 0x7f0a00c9
			public const int end_padder = 2131361993;
			
			// aapt resource value: 0x7f0a003f
			public const int enterAlways = 2131361855;
			
			// aapt resource value: 0x7f0a0040
			public const int enterAlwaysCollapsed = 2131361856;
			
			// aapt resource value: 0x7f0a0041
			public const int exitUntilCollapsed = 2131361857;
			
			// aapt resource value: 0x7f0a005e
			public const int expand_activities_button = 2131361886;
			
			// aapt resource value: 0x7f0a0072
			public const int expanded_menu = 2131361906;
			
			// aapt resource value: 0x7f0a0050
			public const int fill = 2131361872;
			
			// aapt resource value: 0x7f0a0051
			public const int fill_horizontal = 2131361873;
			
			// aapt resource value: 0x7f0a0048
			public const int fill_vertical = 2131361864;
			
			// aapt resource value: 0x7f0a0054
			public const int @fixed = 2131361876;
			
			// aapt resource value: 0x7f0a0058
			public const int forever = 2131361880;
			
			// aapt resource value: 0x7f0a000a
			public const int ghost_view = 2131361802;
			
			// aapt resource value: 0x7f0a0005
			public const int home = 2131361797;
			
			// aapt resource value: 0x7f0a0021
			public const int homeAsUp = 2131361825;
			
			// aapt resource value: 0x7f0a0062
			public const int icon = 2131361890;
			
			// aapt resource value: 0x7f0a00c8
			public const int icon_group = 2131361992;
			
			// aapt resource value: 0x7f0a003a
			public const int ifRoom = 2131361850;
			
			// aapt resource value: 0x7f0a005f
			public const int image = 2131361887;
			
			// aapt resource value: 0x7f0a00c4
			public const int info = 2131361988;
			
			// aapt resource value: 0x7f0a0059
			public const int italic = 2131361881;
			
			// aapt resource value: 0x7f0a0000
			public const int item_touch_helper_previous_elevation = 2131361792;
			
			// aapt resource value: 0x7f0a008c
			public const int largeLabel = 2131361932;
			
			// aapt resource value: 0x7f0a0049
			public const int left = 2131361865;
			
			// aapt resource value: 0x7f0a0017
			public const int line1 = 2131361815;
			
			// aapt resource value: 0x7f0a0018
			public const int line3 = 2131361816;
			
			// aapt resource value: 0x7f0a001d
			public const int listMode = 2131361821;
			
			// aapt resource value: 0x7f0a0061
			public const int list_item = 2131361889;
			
			// aapt resource value: 0x7f0a009b
			public const int loadingImage = 2131361947;
			
			// aapt resource value: 0x7f0a0099
			public const int loadingProgressBar = 2131361945;
			
			// aapt resource value: 0x7f0a009c
			public const int loadingProgressWheel = 2131361948;
			
			// aapt resource value: 0x7f0a00ce
			public const int masked = 2131361998;
			
			// aapt resource value: 0x7f0a00bd
			public const int media_actions = 2131361981;
			
			// aapt resource value: 0x7f0a00cc
			public const int message = 2131361996;
			
			// aapt resource value: 0x7f0a0031
			public const int middle = 2131361841;
			
			// aapt resource value: 0x7f0a0053
			public const int mini = 2131361875;
			
			// aapt resource value: 0x7f0a00a9
			public const int mr_art = 2131361961;
			
			// aapt resource value: 0x7f0a009e
			public const int mr_chooser_list = 2131361950;
			
			// aapt resource value: 0x7f0a00a1
			public const int mr_chooser_route_desc = 2131361953;
			
			// aapt resource value: 0x7f0a009f
			public const int mr_chooser_route_icon = 2131361951;
			
			// aapt resource value: 0x7f0a00a0
			public const int mr_chooser_route_name = 2131361952;
			
			// aapt resource value: 0x7f0a009d
			public const int mr_chooser_title = 2131361949;
			
			// aapt resource value: 0x7f0a00a6
			public const int mr_close = 2131361958;
			
			// aapt resource value: 0x7f0a00ac
			public const int mr_control_divider = 2131361964;
			
			// aapt resource value: 0x7f0a00b2
			public const int mr_control_playback_ctrl = 2131361970;
			
			// aapt resource value: 0x7f0a00b5
			public const int mr_control_subtitle = 2131361973;
			
			// aapt resource value: 0x7f0a00b4
			public const int mr_control_title = 2131361972;
			
			// aapt resource value: 0x7f0a00b3
			public const int mr_control_title_container = 2131361971;
			
			// aapt resource value: 0x7f0a00a7
			public const int mr_custom_control = 2131361959;
			
			// aapt resource value: 0x7f0a00a8
			public const int mr_default_control = 2131361960;
			
			// aapt resource value: 0x7f0a00a3
			public const int mr_dialog_area = 2131361955;
			
			// aapt resource value: 0x7f0a00a2
			public const int mr_expandable_area = 2131361954;
			
			// aapt resource value: 0x7f0a00b6
			public const int mr_group_expand_collapse = 2131361974;
			
			// aapt resource value: 0x7f0a00aa
			public const int mr_media_main_control = 2131361962;
			
			// aapt resource value: 0x7f0a00a5
			public const int mr_name = 2131361957;
			
			// aapt resource value: 0x7f0a00ab
			public const int mr_playback_control = 2131361963;
			
			// aapt resource value: 0x7f0a00a4
			public const int mr_title_bar = 2131361956;
			
			// aapt resource value: 0x7f0a00ad
			public const int mr_volume_control = 2131361965;
			
			// aapt resource value: 0x7f0a00ae
			public const int mr_volume_group_list = 2131361966;
			
			// aapt resource value: 0x7f0a00b0
			public const int mr_volume_item_icon = 2131361968;
			
			// aapt resource value: 0x7f0a00b1
			public const int mr_volume_slider = 2131361969;
			
			// aapt resource value: 0x7f0a0028
			public const int multiply = 2131361832;
			
			// aapt resource value: 0x7f0a0093
			public const int navigation_header_container = 2131361939;
			
			// aapt resource value: 0x7f0a003b
			public const int never = 2131361851;
			
			// aapt resource value: 0x7f0a0022
			public const int none = 2131361826;
			
			// aapt resource value: 0x7f0a001e
			public const int normal = 2131361822;
			
			// aapt resource value: 0x7f0a00c6
			public const int notification_background = 2131361990;
			
			// aapt resource value: 0x7f0a00c0
			public const int notification_main_column = 2131361984;
			
			// aapt resource value: 0x7f0a00bf
			public const int notification_main_column_container = 2131361983;
			
			// aapt resource value: 0x7f0a004c
			public const int parallax = 2131361868;
			
			// aapt resource value: 0x7f0a0065
			public const int parentPanel = 2131361893;
			
			// aapt resource value: 0x7f0a000b
			public const int parent_matrix = 2131361803;
			
			// aapt resource value: 0x7f0a004d
			public const int pin = 2131361869;
			
			// aapt resource value: 0x7f0a0006
			public const int progress_circular = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public const int progress_horizontal = 2131361799;
			
			// aapt resource value: 0x7f0a0075
			public const int radio = 2131361909;
			
			// aapt resource value: 0x7f0a004a
			public const int right = 2131361866;
			
			// aapt resource value: 0x7f0a00c5
			public const int right_icon = 2131361989;
			
			// aapt resource value: 0x7f0a00c1
			public const int right_side = 2131361985;
			
			// aapt resource value: 0x7f0a000c
			public const int save_image_matrix = 2131361804;
			
			// aapt resource value: 0x7f0a000d
			public const int save_non_transition_alpha = 2131361805;
			
			// aapt resource value: 0x7f0a000e
			public const int save_scale_type = 2131361806;
			
			// aapt resource value: 0x7f0a0029
			public const int screen = 2131361833;
			
			// aapt resource value: 0x7f0a0042
			public const int scroll = 2131361858;
			
			// aapt resource value: 0x7f0a006b
			public const int scrollIndicatorDown = 2131361899;
			
			// aapt resource value: 0x7f0a0067
			public const int scrollIndicatorUp = 2131361895;
			
			// aapt resource value: 0x7f0a0068
			public const int scrollView = 2131361896;
			
			// aapt resource value: 0x7f0a0055
			public const int scrollable = 2131361877;
			
			// aapt resource value: 0x7f0a0080
			public const int search_badge = 2131361920;
			
			// aapt resource value: 0x7f0a007f
			public const int search_bar = 2131361919;
			
			// aapt resource value: 0x7f0a0081
			public const int search_button = 2131361921;
			
			// aapt resource value: 0x7f0a0086
			public const int search_close_btn = 2131361926;
			
			// aapt resource value: 0x7f0a0082
			public const int search_edit_frame = 2131361922;
			
			// aapt resource value: 0x7f0a0088
			public const int search_go_btn = 2131361928;
			
			// aapt resource value: 0x7f0a0083
			public const int search_mag_icon = 2131361923;
			
			// aapt resource value: 0x7f0a0084
			public const int search_plate = 2131361924;
			
			// aapt resource value: 0x7f0a0085
			public const int search_src_text = 2131361925;
			
			// aapt resource value: 0x7f0a0089
			public const int search_voice_btn = 2131361929;
			
			// aapt resource value: 0x7f0a008a
			public const int select_dialog_listview = 2131361930;
			
			// aapt resource value: 0x7f0a0074
			public const int shortcut = 2131361908;
			
			// aapt resource value: 0x7f0a0023
			public const int showCustom = 2131361827;
			
			// aapt resource value: 0x7f0a0024
			public const int showHome = 2131361828;
			
			// aapt resource value: 0x7f0a0025
			public const int showTitle = 2131361829;
			
			// aapt resource value: 0x7f0a00ca
			public const int sliding_tabs = 2131361994;
			
			// aapt resource value: 0x7f0a008b
			public const int smallLabel = 2131361931;
			
			// aapt resource value: 0x7f0a0092
			public const int snackbar_action = 2131361938;
			
			// aapt resource value: 0x7f0a0091
			public const int snackbar_text = 2131361937;
			
			// aapt resource value: 0x7f0a0043
			public const int snap = 2131361859;
			
			// aapt resource value: 0x7f0a0064
			public const int spacer = 2131361892;
			
			// aapt resource value: 0x7f0a0008
			public const int split_action_bar = 2131361800;
			
			// aapt resource value: 0x7f0a002a
			public const int src_atop = 2131361834;
			
			// aapt resource value: 0x7f0a002b
			public const int src_in = 2131361835;
			
			// aapt resource value: 0x7f0a002c
			public const int src_over = 2131361836;
			
			// aapt resource value: 0x7f0a004b
			public const int start = 2131361867;
			
			// aapt resource value: 0x7f0a00bc
			public const int status_bar_latest_event_content = 2131361980;
			
			// aapt resource value: 0x7f0a0076
			public const int submenuarrow = 2131361910;
			
			// aapt resource value: 0x7f0a0087
			public const int submit_area = 2131361927;
			
			// aapt resource value: 0x7f0a001f
			public const int tabMode = 2131361823;
			
			// aapt resource value: 0x7f0a0019
			public const int tag_transition_group = 2131361817;
			
			// aapt resource value: 0x7f0a001a
			public const int text = 2131361818;
			
			// aapt resource value: 0x7f0a001b
			public const int text2 = 2131361819;
			
			// aapt resource value: 0x7f0a006a
			public const int textSpacerNoButtons = 2131361898;
			
			// aapt resource value: 0x7f0a0069
			public const int textSpacerNoTitle = 2131361897;
			
			// aapt resource value: 0x7f0a009a
			public const int textViewStatus = 2131361946;
			
			// aapt resource value: 0x7f0a0098
			public const int text_input_password_toggle = 2131361944;
			
			// aapt resource value: 0x7f0a0014
			public const int textinput_counter = 2131361812;
			
			// aapt resource value: 0x7f0a0015
			public const int textinput_error = 2131361813;
			
			// aapt resource value: 0x7f0a00c2
			public const int time = 2131361986;
			
			// aapt resource value: 0x7f0a001c
			public const int title = 2131361820;
			
			// aapt resource value: 0x7f0a0071
			public const int titleDividerNoCustom = 2131361905;
			
			// aapt resource value: 0x7f0a006f
			public const int title_template = 2131361903;
			
			// aapt resource value: 0x7f0a00cb
			public const int toolbar = 2131361995;
			
			// aapt resource value: 0x7f0a003e
			public const int top = 2131361854;
			
			// aapt resource value: 0x7f0a006e
			public const int topPanel = 2131361902;
			
			// aapt resource value: 0x7f0a008f
			public const int touch_outside = 2131361935;
			
			// aapt resource value: 0x7f0a000f
			public const int transition_current_scene = 2131361807;
			
			// aapt resource value: 0x7f0a0010
			public const int transition_layout_save = 2131361808;
			
			// aapt resource value: 0x7f0a0011
			public const int transition_position = 2131361809;
			
			// aapt resource value: 0x7f0a0012
			public const int transition_scene_layoutid_cache = 2131361810;
			
			// aapt resource value: 0x7f0a0013
			public const int transition_transform = 2131361811;
			
			// aapt resource value: 0x7f0a002d
			public const int uniform = 2131361837;
			
			// aapt resource value: 0x7f0a0009
			public const int up = 2131361801;
			
			// aapt resource value: 0x7f0a0026
			public const int useLogo = 2131361830;
			
			// aapt resource value: 0x7f0a0016
			public const int view_offset_helper = 2131361814;
			
			// aapt resource value: 0x7f0a00cd
			public const int visible = 2131361997;
			
			// aapt resource value: 0x7f0a00af
			public const int volume_item_container = 2131361967;
			
			// aapt resource value: 0x7f0a003c
			public const int withText = 2131361852;
			
			// aapt resource value: 0x7f0a002e
			public const int wrap_content = 2131361838;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
	}
}
#pragma warning restore 1591
