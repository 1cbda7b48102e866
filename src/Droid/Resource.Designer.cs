#pragma warning disable 1591

namespace cyriLia.Certificati.Droid {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::ModernHttpClient.Resource.String.app_name = global::cyriLia.Certificati.Droid.Resource.String.app_name;
			global::ModernHttpClient.Resource.String.hello = global::cyriLia.Certificati.Droid.Resource.String.hello;
		}
		
		public class Animation {
			
			public const int fragment_fast_out_extra_slow_in = 2130771968;
			
			static Animation() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation() {
			}
		}
		
		public class Animator {
			
			public const int fragment_close_enter = 2130837504;
			
			public const int fragment_close_exit = 2130837505;
			
			public const int fragment_fade_enter = 2130837506;
			
			public const int fragment_fade_exit = 2130837507;
			
			public const int fragment_open_enter = 2130837508;
			
			public const int fragment_open_exit = 2130837509;
			
			public const int left_view_enter = 2130837510;
			
			public const int left_view_exit = 2130837511;
			
			public const int right_view_enter = 2130837512;
			
			public const int right_view_exit = 2130837513;
			
			static Animator() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animator() {
			}
		}
		
		public class Attribute {
			
			public const int alpha = 2130903046;
			
			public const int coordinatorLayoutStyle = 2130903047;
			
			public const int divider = 2130903048;
			
			public const int drawerLayoutStyle = 2130903049;
			
			public const int elevation = 2130903050;
			
			public const int FontName = 2130903040;
			
			public const int font = 2130903051;

			public const int fontProviderAuthority = 2130903052;
			
			public const int fontProviderCerts = 2130903053;
			
			public const int fontProviderFetchStrategy = 2130903054;
			
			public const int fontProviderFetchTimeout = 2130903055;
			
			public const int fontProviderPackage = 2130903056;
			
			public const int fontProviderQuery = 2130903057;
			
			public const int fontProviderSystemFontFamily = 2130903058;
			
			public const int fontStyle = 2130903059;
			
			public const int fontVariationSettings = 2130903060;
			
			public const int fontWeight = 2130903061;
			
			public const int keylines = 2130903062;
			
			public const int layout_anchor = 2130903063;
			
			public const int layout_anchorGravity = 2130903064;
			
			public const int layout_behavior = 2130903065;
			
			public const int layout_dodgeInsetEdges = 2130903066;
			
			public const int layout_insetEdge = 2130903067;
			
			public const int layout_keyline = 2130903068;
			
			public const int nestedScrollViewStyle = 2130903069;
			
			public const int queryPatterns = 2130903070;
			
			public const int Readonly = 2130903041;
			
			public const int shortcutMatchRequired = 2130903071;
			
			public const int statusBarBackground = 2130903072;
			
			public const int swipeRefreshLayoutProgressSpinnerBackgroundColor = 2130903073;
			
			public const int tabLayout = 2130903074;
			
			public const int tabStripEnabled = 2130903075;
			
			public const int tabStripLeft = 2130903076;
			
			public const int tabStripRight = 2130903077;
			
			public const int TitleText = 2130903042;
			
			public const int ttcIndex = 2130903078;
			
			public const int ValueHint = 2130903043;
			
			public const int ValueText = 2130903044;
			
			public const int ValueType = 2130903045;

			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Color {
			
			public const int accent_1 = 2130968576;
			
			public const int actionbar_background = 2130968577;
			
			public const int actionbar_background_color = 2130968578;
			
			public const int actionbar_text = 2130968579;
			
			public const int all_track_color = 2130968580;

			public const int androidx_core_ripple_material_light = 2130968581;
			
			public const int androidx_core_secondary_text_default_material_light = 2130968582;
			
			public const int background_1 = 2130968583;
			
			public const int block_column_1 = 2130968584;
			
			public const int block_column_2 = 2130968585;
			
			public const int block_column_3 = 2130968586;
			
			public const int body_text_1 = 2130968587;
			
			public const int body_text_1_inverse = 2130968588;
			
			public const int body_text_2 = 2130968589;
			
			public const int body_text_2_inverse = 2130968590;
			
			public const int body_text_disabled = 2130968591;
			
			public const int button_normal_background = 2130968592;
			
			public const int button_plain_text = 2130968593;
			
			public const int button_selection_background = 2130968594;
			
			public const int button_transparent_normal_background = 2130968595;
			
			public const int button_transparent_selection_background = 2130968596;
			
			public const int hyperlink = 2130968597;
			
			public const int label_highlighted = 2130968598;
			
			public const int light_gray = 2130968599;
			
			public const int light_green = 2130968600;
			
			public const int notification_action_color_filter = 2130968601;
			
			public const int notification_icon_bg_color = 2130968602;
			
			public const int notification_material_background_media_default_color = 2130968603;

			public const int primary_text_default_material_dark = 2130968604;
			
			public const int refresh_bar_0 = 2130968605;
			
			public const int refresh_bar_1 = 2130968606;
			
			public const int refresh_bar_2 = 2130968607;
			
			public const int refresh_bar_3 = 2130968608;
			
			public const int secondary_text_default_material_dark = 2130968609;
			
			public const int section_group_background = 2130968610;
			
			public const int whats_on_separator = 2130968611;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
				
		public class Dimension {
			
			public const int compat_button_inset_horizontal_material = 2131034112;
			
			public const int compat_button_inset_vertical_material = 2131034113;
			
			public const int compat_button_padding_horizontal_material = 2131034114;
			
			public const int compat_button_padding_vertical_material = 2131034115;
			
			public const int compat_control_corner_material = 2131034116;
			
			public const int compat_notification_large_icon_max_height = 2131034117;
			
			public const int compat_notification_large_icon_max_width = 2131034118;
			
			public const int control_button_next_padding = 2131034119;
			
			public const int control_button_next_right_padding = 2131034120;
			
			public const int def_drawer_elevation = 2131034121;
			
			public const int notification_action_icon_size = 2131034122;
			
			public const int notification_action_text_size = 2131034123;
			
			public const int notification_big_circle_margin = 2131034124;
			
			public const int notification_content_margin_start = 2131034125;
			
			public const int notification_large_icon_height = 2131034126;
			
			public const int notification_large_icon_width = 2131034127;
			
			public const int notification_main_column_padding_top = 2131034128;
			
			public const int notification_media_narrow_margin = 2131034129;
			
			public const int notification_right_icon_size = 2131034130;
			
			public const int notification_right_side_padding_top = 2131034131;
			
			public const int notification_small_icon_background_padding = 2131034132;
			
			public const int notification_small_icon_size_as_large = 2131034133;
			
			public const int notification_subtext_size = 2131034134;
			
			public const int notification_top_pad = 2131034135;
			
			public const int notification_top_pad_large_text = 2131034136;
			
			public const int tab_host_default_height = 2131034137;
			
			public const int text_size_large = 2131034138;
			
			public const int text_size_medium = 2131034139;
			
			public const int text_size_small = 2131034140;
			
			public const int text_size_xlarge = 2131034141;
			
			public const int whats_on_height = 2131034142;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public class Drawable {
			
			public const int apptheme_edit_text_holo_light = 2131099648;
			
			public const int apptheme_fastscroll_thumb_default_holo = 2131099649;
			
			public const int apptheme_fastscroll_thumb_holo = 2131099650;
			
			public const int apptheme_fastscroll_thumb_pressed_holo = 2131099651;
			
			public const int apptheme_progressbar_indeterminate_holo1 = 2131099657;
			
			public const int apptheme_progressbar_indeterminate_holo2 = 2131099658;
			
			public const int apptheme_progressbar_indeterminate_holo3 = 2131099659;
			
			public const int apptheme_progressbar_indeterminate_holo4 = 2131099660;
			
			public const int apptheme_progressbar_indeterminate_holo5 = 2131099661;
			
			public const int apptheme_progressbar_indeterminate_holo6 = 2131099662;
			
			public const int apptheme_progressbar_indeterminate_holo7 = 2131099663;
			
			public const int apptheme_progressbar_indeterminate_holo8 = 2131099664;
			
			public const int apptheme_progress_bg_holo_light = 2131099652;
			
			public const int apptheme_progress_horizontal_holo_light = 2131099653;
			
			public const int apptheme_progress_indeterminate_horizontal_holo_light = 2131099654;
			
			public const int apptheme_progress_primary_holo_light = 2131099655;
			
			public const int apptheme_progress_secondary_holo_light = 2131099656;
			
			public const int apptheme_tab_indicator_holo = 2131099665;
			
			public const int apptheme_tab_selected_focused_holo = 2131099666;
			
			public const int apptheme_tab_selected_holo = 2131099667;
			
			public const int apptheme_tab_selected_pressed_holo = 2131099668;
			
			public const int apptheme_tab_unselected_focused_holo = 2131099669;
			
			public const int apptheme_tab_unselected_holo = 2131099670;
			
			public const int apptheme_tab_unselected_pressed_holo = 2131099671;
			
			public const int apptheme_textfield_activated_holo_light = 2131099672;
			
			public const int apptheme_textfield_default_holo_light = 2131099673;
			
			public const int apptheme_textfield_disabled_focused_holo_light = 2131099674;
			
			public const int apptheme_textfield_disabled_holo_light = 2131099675;
			
			public const int apptheme_textfield_focused_holo_light = 2131099676;
			
			public const int bgcheckbox = 2131099677;
			
			public const int bgtoggle = 2131099678;
			
			public const int box = 2131099679;
			
			public const int btn_cab_done_default_cyriliacertificati = 2131099680;
			
			public const int btn_cab_done_cyriliacertificati = 2131099681;
			
			public const int btn_cab_done_focused_cyriliacertificati = 2131099682;
			
			public const int btn_cab_done_pressed_cyriliacertificati = 2131099683;
			
			public const int cab_background_bottom_cyriliacertificati = 2131099684;
			
			public const int cab_background_top_cyriliacertificati = 2131099685;
			
			public const int casacade_android = 2131099686;
			
			public const int checkbox = 2131099687;
			
			public const int checkbox_checked = 2131099688;
			
			public const int cloud_icon = 2131099689;
			
			public const int cloud_icon_v2 = 2131099690;
			
			public const int cloud_logo = 2131099691;
			
			public const int cloud_navigationbar = 2131099692;
			
			public const int control_button = 2131099693;
			
			public const int control_button_next = 2131099694;
			
			public const int control_button_next_default = 2131099695;
			
			public const int control_button_next_pressed = 2131099696;
			
			public const int control_button_normal = 2131099697;
			
			public const int control_button_pressed = 2131099698;
			
			public const int control_button_transparent = 2131099699;
			
			public const int control_button_transparent_normal = 2131099700;
			
			public const int control_button_transparent_pressed = 2131099701;
			
			public const int control_lineardetailblock = 2131099702;
			
			public const int control_listview_background = 2131099703;
			
			public const int control_listview_background_highlight = 2131099704;
			
			public const int control_listview_textColor = 2131099705;
			
			public const int control_tableview = 2131099706;
			
			public const int control_titlevalueblock = 2131099707;
			
			public const int control_toggletoswitch = 2131099708;
			
			public const int donna = 2131099709;
			
			public const int icon_light = 2131099766;
			
			public const int ic_action_edit = 2131099710;
			
			public const int ic_action_list = 2131099711;
			
			public const int ic_action_new = 2131099712;
			
			public const int ic_action_new_event = 2131099713;
			
			public const int ic_action_overflow = 2131099714;
			
			public const int ic_action_previous_item = 2131099715;
			
			public const int ic_action_refresh = 2131099716;
			
			public const int ic_action_send_now = 2131099717;
			
			public const int ic_action_settings = 2131099718;
			
			public const int ic_arrow_back_white_36dp = 2131099719;
			
			public const int ic_menu_compose = 2131099720;
			
			public const int ic_menu_preferences = 2131099721;
			
			public const int ic_menu_send = 2131099722;
			
			public const int ic_more_vert_black_24dp = 2131099723;
			
			public const int ic_navigation_accept = 2131099724;
			
			public const int m_action_create = 2131099725;
			
			public const int m_action_send = 2131099726;
			
			public const int m_action_sync = 2131099727;
			
			public const int Male = 2131099728;
			
			public const int notification_action_background = 2131099729;
			
			public const int notification_bg = 2131099730;
			
			public const int notification_bg_low = 2131099731;
			
			public const int notification_bg_low_normal = 2131099732;
			
			public const int notification_bg_low_pressed = 2131099733;
			
			public const int notification_bg_normal = 2131099734;
			
			public const int notification_bg_normal_pressed = 2131099735;
			
			public const int notification_icon_background = 2131099736;
			
			public const int notification_template_icon_bg = 2131099737;
			
			public const int notification_template_icon_low_bg = 2131099738;
			
			public const int notification_tile_bg = 2131099739;
			
			public const int notify_panel_notification_icon_bg = 2131099740;
			
			public const int off = 2131099741;
			
			public const int on = 2131099742;
			
			public const int radio_off = 2131099743;
			
			public const int radio_on = 2131099744;
			
			public const int splash = 2131099745;
			
			public const int switch_off = 2131099746;
			
			public const int switch_off_off_db = 2131099747;
			
			public const int switch_on = 2131099748;
			
			public const int switch_on_on_db = 2131099749;
			
			public const int tab_indicator_ab = 2131099750;

			public const int tab_indicator_ab_cyriliacertificati = 2131099751;
			
			public const int tab_selected = 2131099752;
			
			public const int tab_selected_cyriliacertificati = 2131099753;
			
			public const int tab_selected_focused = 2131099754;
			
			public const int tab_selected_focused_cyriliacertificati = 2131099755;
			
			public const int tab_selected_pressed = 2131099756;
			
			public const int tab_selected_pressed_cyriliacertificati = 2131099757;
			
			public const int tab_text_color = 2131099758;
			
			public const int tab_unselected = 2131099759;
			
			public const int tab_unselected_cyriliacertificati = 2131099760;
			
			public const int tab_unselected_focused = 2131099761;
			
			public const int tab_unselected_focused_cyriliacertificati = 2131099762;
			
			public const int tab_unselected_pressed = 2131099763;
			
			public const int tab_unselected_pressed_cyriliacertificati = 2131099764;
			
			public const int uomo = 2131099765;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			public const int AccessCodeTitle = 2131165184;
			
			public const int AccessCodeUnlockText = 2131165185;
			
			public const int accessibility_action_clickable_span = 2131165292;
			
			public const int accessibility_custom_action_0 = 2131165293;
			
			public const int accessibility_custom_action_1 = 2131165294;
			
			public const int accessibility_custom_action_10 = 2131165295;
			
			public const int accessibility_custom_action_11 = 2131165296;
			
			public const int accessibility_custom_action_12 = 2131165297;
			
			public const int accessibility_custom_action_13 = 2131165298;
			
			public const int accessibility_custom_action_14 = 2131165299;
			
			public const int accessibility_custom_action_15 = 2131165300;
			
			public const int accessibility_custom_action_16 = 2131165301;
			
			public const int accessibility_custom_action_17 = 2131165302;
			
			public const int accessibility_custom_action_18 = 2131165303;
			
			public const int accessibility_custom_action_19 = 2131165304;
			
			public const int accessibility_custom_action_2 = 2131165305;
			
			public const int accessibility_custom_action_20 = 2131165306;
			
			public const int accessibility_custom_action_21 = 2131165307;
			
			public const int accessibility_custom_action_22 = 2131165308;
			
			public const int accessibility_custom_action_23 = 2131165309;
			
			public const int accessibility_custom_action_24 = 2131165310;
			
			public const int accessibility_custom_action_25 = 2131165311;
			
			public const int accessibility_custom_action_26 = 2131165312;
			
			public const int accessibility_custom_action_27 = 2131165313;
			
			public const int accessibility_custom_action_28 = 2131165314;
			
			public const int accessibility_custom_action_29 = 2131165315;
			
			public const int accessibility_custom_action_3 = 2131165316;
			
			public const int accessibility_custom_action_30 = 2131165317;
			
			public const int accessibility_custom_action_31 = 2131165318;
			
			public const int accessibility_custom_action_4 = 2131165319;
			
			public const int accessibility_custom_action_5 = 2131165320;
			
			public const int accessibility_custom_action_6 = 2131165321;
			
			public const int accessibility_custom_action_7 = 2131165322;
			
			public const int accessibility_custom_action_8 = 2131165323;
			
			public const int accessibility_custom_action_9 = 2131165324;
			
			public const int action0 = 2131165325;
			
			public const int actions = 2131165343;
			
			public const int action_accept = 2131165326;
			
			public const int action_compose = 2131165327;
			
			public const int action_container = 2131165328;
			
			public const int action_divider = 2131165329;
			
			public const int action_forward_by_email = 2131165330;
			
			public const int action_forward_by_message = 2131165331;
			
			public const int action_image = 2131165332;
			
			public const int action_list = 2131165333;
			
			public const int action_patients_refresh = 2131165334;
			
			public const int action_patients_settings = 2131165335;
			
			public const int action_patients_settings_menu = 2131165336;
			
			public const int action_reply = 2131165337;
			
			public const int action_requestCancel = 2131165338;
			
			public const int action_send = 2131165339;
			
			public const int action_settings = 2131165340;
			
			public const int action_settings_menu = 2131165341;
			
			public const int action_text = 2131165342;
			
			public const int AddressLabel = 2131165186;
			
			public const int AddressSection = 2131165187;
			
			public const int AddressTitleLabel = 2131165188;
			
			public const int all = 2131165344;
			
			public const int AslListView = 2131165189;
			
			public const int @async = 2131165345;
			
			public const int AttivaButton = 2131165190;
			
			public const int AuthorizationCompleteButton = 2131165191;
			
			public const int AuthorizationPasswordBlock = 2131165192;
			
			public const int AuthorizationPincodeBlock = 2131165193;
			
			public const int AuthorizationUsernameBlock = 2131165194;
			
			public const int blocking = 2131165346;
			
			public const int bottom = 2131165347;
			
			public const int cancel_action = 2131165348;
			
			public const int center = 2131165349;
			
			public const int center_horizontal = 2131165350;
			
			public const int center_vertical = 2131165351;
			
			public const int chronometer = 2131165352;
			
			public const int CityListView = 2131165195;
			
			public const int CitySearchView = 2131165196;
			
			public const int clip_horizontal = 2131165353;
			
			public const int clip_vertical = 2131165354;
			
			public const int CompilaButton = 2131165197;
			
			public const int CompletaAccessCodeButton = 2131165198;
			
			public const int DiagnosisEditView = 2131165199;
			
			public const int DiagnosisTextView = 2131165200;
			
			public const int dialog_button = 2131165355;
			
			public const int DisplaySentSicknessNotesButton = 2131165201;
			
			public const int EditPatientComuneButton = 2131165202;
			
			public const int EditPatientComuneReperibilitaButton = 2131165203;
			
			public const int EmailLabel = 2131165204;
			
			public const int EmailSection = 2131165205;
			
			public const int EmailTitleLabel = 2131165206;
			
			public const int end = 2131165356;
			
			public const int EndDateBlock = 2131165207;
			
			public const int end_padder = 2131165357;
			
			public const int ExemptionSection = 2131165208;
			
			public const int ExemptionSectionContainer = 2131165209;
			
			public const int ExemptionTitleLabel = 2131165210;
			
			public const int fill = 2131165358;
			
			public const int fill_horizontal = 2131165359;
			
			public const int fill_vertical = 2131165360;
			
			public const int footer = 2131165361;
			
			public const int footerView = 2131165362;
			
			public const int forever = 2131165363;
			
			public const int fragment_container_view_tag = 2131165364;
			
			public const int icon = 2131165365;
			
			public const int icon_group = 2131165366;
			
			public const int ImageButton1 = 2131165211;
			
			public const int imageButton1 = 2131165367;
			
			public const int IncentivesBlock = 2131165212;
			
			public const int IndirizzoButtonDetail = 2131165213;
			
			public const int info = 2131165368;
			
			public const int InfoButton = 2131165214;
			
			public const int italic = 2131165369;
			
			public const int left = 2131165370;
			
			public const int line1 = 2131165371;
			
			public const int line3 = 2131165372;
			
			public const int LinearDetailBody = 2131165215;
			
			public const int LinearDetailContainer = 2131165216;
			
			public const int linearLayout1 = 2131165373;
			
			public const int linearLayout2 = 2131165374;
			
			public const int linearLayout3 = 2131165375;
			
			public const int LoadingLabel = 2131165217;
			
			public const int media_actions = 2131165376;
			
			public const int media_controller_compat_view_tag = 2131165377;
			
			public const int MEFCredentialsBox = 2131165218;
			
			public const int MEFCredentialsTitle = 2131165219;
			
			public const int myButton = 2131165378;
			
			public const int none = 2131165379;
			
			public const int normal = 2131165380;
			
			public const int notification_background = 2131165381;
			
			public const int notification_main_column = 2131165382;
			
			public const int notification_main_column_container = 2131165383;
			
			public const int password = 2131165384;
			
			public const int PatientDetailCF = 2131165220;
			
			public const int PatientDetailDateOfBirth = 2131165221;
			
			public const int PatientDetailName = 2131165222;
			
			public const int PatientEditAddressBlock = 2131165223;
			
			public const int PatientEditAddressReperibilitaBlock = 2131165224;
			
			public const int PatientEditCAPBlock = 2131165225;
			
			public const int PatientEditCAPReperibilitaBlock = 2131165226;
			
			public const int PatientEditComune = 2131165227;
			
			public const int PatientEditComuneReperibilita = 2131165228;
			
			public const int PatientEditNameBlock = 2131165229;
			
			public const int PatientEditProvinciaBlock = 2131165230;
			
			public const int PatientEditProvinciaReperibilitaBlock = 2131165231;
			
			public const int PatientEditSurnameBlock = 2131165232;
			
			public const int PatientEditSurnameReperibilitaBlock = 2131165233;
			
			public const int PatientEditTaxCodeBlock = 2131165234;
			
			public const int PatientFooter = 2131165235;
			
			public const int PatientFooterView = 2131165236;
			
			public const int PatientHeaderSection = 2131165237;
			
			public const int PatientPicture = 2131165238;
			
			public const int PatientsListView = 2131165239;
			
			public const int PatientsSearchView = 2131165240;
			
			public const int PhoneButtonDetail = 2131165241;
			
			public const int PhoneKindLabel = 2131165242;
			
			public const int PhoneLabel = 2131165243;
			
			public const int PhoneSectionContainer = 2131165244;
			
			public const int PhoneTitleLabel = 2131165245;
			
			public const int plaintext = 2131165385;
			
			public const int ProblemBlock = 2131165246;
			
			public const int ProblemListView = 2131165247;
			
			public const int ProblemSearchView = 2131165248;
			
			public const int ProtocolLabel = 2131165249;
			
			public const int refresher = 2131165386;
			
			public const int RegionsListView = 2131165250;
			
			public const int ReleaseDateBlock = 2131165251;
			
			public const int right = 2131165387;
			
			public const int right_icon = 2131165388;
			
			public const int right_side = 2131165389;
			
			public const int scrollView1 = 2131165390;
			
			public const int SendMailButton = 2131165252;
			
			public const int SendSMSButton = 2131165253;
			
			public const int ServerBox = 2131165254;
			
			public const int ServerTitle = 2131165255;
			
			public const int SetAccessCodeUnlockConfirmText = 2131165256;
			
			public const int SetAccessCodeUnlockText = 2131165257;
			
			public const int SettingsAccountBox = 2131165258;
			
			public const int SettingsAccountEsciToggle = 2131165259;
			
			public const int SettingsAccountLabel = 2131165260;
			
			public const int SettingsAccountNameText = 2131165261;
			
			public const int SettingsAccountTitle = 2131165262;
			
			public const int SettingsDatabaseAzzeraToggle = 2131165263;
			
			public const int SettingsDatabaseLabel = 2131165264;
			
			public const int SettingsPasswordText = 2131165265;
			
			public const int SettingsPincodeText = 2131165266;
			
			public const int SettingsServerText = 2131165267;
			
			public const int SettingsUsernameText = 2131165268;
			
			public const int SicknessNoteSentListView = 2131165269;
			
			public const int special_effects_controller_view_tag = 2131165391;
			
			public const int start = 2131165392;
			
			public const int StartDateBlock = 2131165270;
			
			public const int status_bar_latest_event_content = 2131165393;
			
			public const int tabcontent = 2131165394;
			
			public const int tabhost = 2131165395;
			
			public const int tableRow1 = 2131165396;
			
			public const int tabs = 2131165397;
			
			public const int tabsLayout = 2131165398;
			
			public const int tabsText = 2131165399;
			
			public const int tag_accessibility_actions = 2131165400;
			
			public const int tag_accessibility_clickable_spans = 2131165401;
			
			public const int tag_accessibility_heading = 2131165402;
			
			public const int tag_accessibility_pane_title = 2131165403;
			
			public const int tag_on_apply_window_listener = 2131165404;
			
			public const int tag_on_receive_content_listener = 2131165405;
			
			public const int tag_on_receive_content_mime_types = 2131165406;
			
			public const int tag_screen_reader_focusable = 2131165407;
			
			public const int tag_state_description = 2131165408;
			
			public const int tag_transition_group = 2131165409;
			
			public const int tag_unhandled_key_event_manager = 2131165410;
			
			public const int tag_unhandled_key_listeners = 2131165411;
			
			public const int tag_window_insets_animation_callback = 2131165412;
			
			public const int TelefonoSection = 2131165271;
			
			public const int text = 2131165413;
			
			public const int Text1 = 2131165272;
			
			public const int Text2 = 2131165273;
			
			public const int text2 = 2131165414;
			
			public const int time = 2131165415;
			
			public const int title = 2131165416;
			
			public const int TitleTextView = 2131165274;
			
			public const int TitleValue_LinearDetailContainer = 2131165275;
			
			public const int TitleValue_TitleTextView = 2131165276;
			
			public const int TitleValue_Toggle = 2131165277;
			
			public const int TitleValue_ToggleContainer = 2131165278;
			
			public const int TitleValue_ValueEditText = 2131165279;
			
			public const int toggle = 2131165417;
			
			public const int top = 2131165418;
			
			public const int TraumaBlock = 2131165280;
			
			public const int TypeBlock = 2131165281;
			
			public const int ULSSBlock = 2131165282;
			
			public const int ULSSBox = 2131165283;
			
			public const int UnlockButton = 2131165284;
			
			public const int UsageRightsAcceptButton = 2131165285;
			
			public const int UsageRightsContent = 2131165286;
			
			public const int UsageRightsDenyButton = 2131165287;
			
			public const int UsageRightsWebView = 2131165288;
			
			public const int ValueTextView = 2131165289;
			
			public const int view_tree_lifecycle_owner = 2131165419;
			
			public const int view_tree_saved_state_registry_owner = 2131165420;
			
			public const int view_tree_view_model_store_owner = 2131165421;
			
			public const int visible_removing_fragment_view_tag = 2131165422;
			
			public const int welcome_footer = 2131165423;
			
			public const int WorkdayBlock = 2131165290;
			
			public const int WorkerDataBlock = 2131165291;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			public const int cancel_button_image_alpha = 2131230720;
			
			public const int status_bar_notification_info_maxnum = 2131230721;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			public const int AccessCodeView = 2131296256;
			
			public const int apptheme_tab_indicator_holo = 2131296257;
			
			public const int AslView = 2131296258;
			
			public const int AuthorizationView = 2131296259;
			
			public const int CertificateView = 2131296260;
			
			public const int CitySearchView = 2131296261;
			
			public const int control_lineardetailblock = 2131296296;
			
			public const int control_listview_twocolsitem = 2131296262;
			
			public const int control_listview_tworowsitem = 2131296263;
			
			public const int control_titlevalueblock = 2131296297;
			
			public const int custom_dialog = 2131296264;
			
			public const int EditPatientView = 2131296265;
			
			public const int listviewitem_tworows_selectable = 2131296266;
			
			public const int MainView = 2131296267;
			
			public const int notification_action = 2131296268;
			
			public const int notification_action_tombstone = 2131296269;
			
			public const int notification_media_action = 2131296270;
			
			public const int notification_media_cancel_action = 2131296271;
			
			public const int notification_template_big_media = 2131296272;
			
			public const int notification_template_big_media_custom = 2131296273;
			
			public const int notification_template_big_media_narrow = 2131296274;
			
			public const int notification_template_big_media_narrow_custom = 2131296275;
			
			public const int notification_template_custom_big = 2131296276;
			
			public const int notification_template_icon_group = 2131296277;
			
			public const int notification_template_lines_media = 2131296278;
			
			public const int notification_template_media = 2131296279;
			
			public const int notification_template_media_custom = 2131296280;
			
			public const int notification_template_part_chronometer = 2131296281;
			
			public const int notification_template_part_time = 2131296282;
			
			public const int PatientDetailView = 2131296283;
			
			public const int PatientsView = 2131296284;
			
			public const int ProblemSearchView = 2131296285;
			
			public const int RegionsView = 2131296286;
			
			public const int SendMEFView = 2131296287;
			
			public const int SetAccessCodeView = 2131296288;
			
			public const int SettingsView = 2131296289;
			
			public const int SicknessNoteSentView = 2131296290;
			
			public const int SplashScreen = 2131296291;
			
			public const int TabView = 2131296292;
			
			public const int tabwidget_tabs = 2131296293;
			
			public const int UsageRightsView = 2131296294;
			
			public const int WelcomeView = 2131296295;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			public const int menu_activity_actions = 2131361792;
			
			public const int menu_certificate_actions = 2131361793;
			
			public const int menu_editpatient_actions = 2131361794;
			
			public const int menu_patientdetail_activity_actions = 2131361795;
			
			public const int menu_patients_actions = 2131361796;
			
			public const int menu_settings_actions = 2131361797;
			
			public const int menu_sicknessnotesent_actions = 2131361798;
			
			public const int menu_sicknessnotesent_actions_editmode = 2131361799;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class String {
			
			public const int SetAccessCodeText = 2131427328;
			
			public const int UsageRightsText = 2131427329;
			
			public const int app_name = 2131427330;
			
			public const int hello = 2131427331;
			
			public const int status_bar_notification_info_overflow = 2131427332;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			public const int ActionBarTabStyle_Cyriliacertificati = 2131492864;
			
			public const int ActionButton_CloseMode_Cyriliacertificati = 2131492865;
			
			public const int ActionMenuTitle = 2131492866;
			
			public const int AppTheme = 2131492867;
			
			public const int BlockItem = 2131492868;
			
			public const int CenterBox = 2131492869;
			
			public const int CustomActionBarTheme = 2131492870;
			
			public const int CustomTabPageIndicator_Text = 2131492871;
			
			public const int cyriLiaTextViewStyle = 2131492905;
			
			public const int EditTextAppTheme = 2131492872;
			
			public const int FlatButton = 2131492873;
			
			public const int FlatButtonPressed = 2131492874;
			
			public const int HighlightedLabel = 2131492875;
			
			public const int HighlightedLabelSmall = 2131492876;
			
			public const int HighlightedLabelSmallBlack = 2131492877;
			
			public const int MyActionBar = 2131492878;
			
			public const int MyTheme_ActionBar_TitleTextStyle = 2131492879;
			
			public const int OverFlow = 2131492880;
			
			public const int ProgressBarAppTheme = 2131492881;
			
			public const int TabAppTheme = 2131492882;
			
			public const int TabTextAppTheme = 2131492883;
			
			public const int TabWidgetAppTheme = 2131492884;
			
			public const int TextAppearance_Compat_Notification = 2131492885;
			
			public const int TextAppearance_Compat_Notification_Info = 2131492886;
			
			public const int TextAppearance_Compat_Notification_Info_Media = 2131492887;
			
			public const int TextAppearance_Compat_Notification_Line2 = 2131492888;
			
			public const int TextAppearance_Compat_Notification_Line2_Media = 2131492889;
			
			public const int TextAppearance_Compat_Notification_Media = 2131492890;
			
			public const int TextAppearance_Compat_Notification_Time = 2131492891;
			
			public const int TextAppearance_Compat_Notification_Time_Media = 2131492892;
			
			public const int TextAppearance_Compat_Notification_Title = 2131492893;
			
			public const int TextAppearance_Compat_Notification_Title_Media = 2131492894;
			
			public const int Theme = 2131492895;
			
			public const int Theme_IOSched = 2131492896;
			
			public const int Theme_Splash = 2131492897;
			
			public const int TopBox = 2131492898;
			
			public const int WhatsOnButtonItem = 2131492899;
			
			public const int WhatsOnItemBase = 2131492900;
			
			public const int WhatsOnStaticItem = 2131492901;
			
			public const int Widget_Compat_NotificationActionContainer = 2131492902;
			
			public const int Widget_Compat_NotificationActionText = 2131492903;
			
			public const int Widget_Support_CoordinatorLayout = 2131492904;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Styleable {
			
			public static int[] Capability = new int[] {
					2130903070,
					2130903071};
			
			public const int Capability_queryPatterns = 0;

			public const int Capability_shortcutMatchRequired = 1;
			
			public static int[] ColorStateListItem = new int[] {
					16843173,
					16843551,
					2130903046};
			
			public const int ColorStateListItem_alpha = 2;

			public const int ColorStateListItem_android_alpha = 1;
			
			public const int ColorStateListItem_android_color = 0;
			
			public static int[] CoordinatorLayout = new int[] {
					2130903062,
					2130903072};
			
			public const int CoordinatorLayout_keylines = 0;
			
			public static int[] CoordinatorLayout_Layout = new int[] {
					16842931,
					2130903063,
					2130903064,
					2130903065,
					2130903066,
					2130903067,
					2130903068};
			
			public const int CoordinatorLayout_Layout_android_layout_gravity = 0;

			public const int CoordinatorLayout_Layout_layout_anchor = 1;
			
			public const int CoordinatorLayout_Layout_layout_anchorGravity = 2;
			
			public const int CoordinatorLayout_Layout_layout_behavior = 3;
			
			public const int CoordinatorLayout_Layout_layout_dodgeInsetEdges = 4;
			
			public const int CoordinatorLayout_Layout_layout_insetEdge = 5;
			
			public const int CoordinatorLayout_Layout_layout_keyline = 6;
			
			public const int CoordinatorLayout_statusBarBackground = 1;
			
			public static int[] CustomBlock = new int[] {
					2130903040,
					2130903041,
					2130903042,
					2130903043,
					2130903044,
					2130903045};
			
			public const int CustomBlock_FontName = 0;

			public const int CustomBlock_Readonly = 1;
			
			public const int CustomBlock_TitleText = 2;
			
			public const int CustomBlock_ValueHint = 3;
			
			public const int CustomBlock_ValueText = 4;
			
			public const int CustomBlock_ValueType = 5;
			
			public static int[] DrawerLayout = new int[] {
					2130903050};
			
			public const int DrawerLayout_elevation = 0;
			
			public static int[] FontFamily = new int[] {
					2130903052,
					2130903053,
					2130903054,
					2130903055,
					2130903056,
					2130903057,
					2130903058};
			
			public static int[] FontFamilyFont = new int[] {
					16844082,
					16844083,
					16844095,
					16844143,
					16844144,
					2130903051,
					2130903059,
					2130903060,
					2130903061,
					2130903078};
			
			public const int FontFamilyFont_android_font = 0;

			public const int FontFamilyFont_android_fontWeight = 1;
			
			public const int FontFamilyFont_android_fontStyle = 2;
			
			public const int FontFamilyFont_android_ttcIndex = 3;
			
			public const int FontFamilyFont_android_fontVariationSettings = 4;
			
			public const int FontFamilyFont_font = 5;
			
			public const int FontFamilyFont_fontStyle = 6;
			
			public const int FontFamilyFont_fontVariationSettings = 7;
			
			public const int FontFamilyFont_fontWeight = 8;
			
			public const int FontFamilyFont_ttcIndex = 9;
			
			public const int FontFamily_fontProviderAuthority = 0;
			
			public const int FontFamily_fontProviderCerts = 1;
			
			public const int FontFamily_fontProviderFetchStrategy = 2;
			
			public const int FontFamily_fontProviderFetchTimeout = 3;
			
			public const int FontFamily_fontProviderPackage = 4;
			
			public const int FontFamily_fontProviderQuery = 5;
			
			public const int FontFamily_fontProviderSystemFontFamily = 6;
			
			public static int[] Fragment = new int[] {
					16842755,
					16842960,
					16842961};
			
			public static int[] FragmentContainerView = new int[] {
					16842755,
					16842961};
			
			public const int FragmentContainerView_android_name = 0;
			
			public const int FragmentContainerView_android_tag = 1;
			
			public const int Fragment_android_id = 1;

			public const int Fragment_android_name = 0;
			
			public const int Fragment_android_tag = 2;
			
			public static int[] GradientColor = new int[] {
					16843165,
					16843166,
					16843169,
					16843170,
					16843171,
					16843172,
					16843265,
					16843275,
					16844048,
					16844049,
					16844050,
					16844051};
			
			public static int[] GradientColorItem = new int[] {
					16843173,
					16844052};
			
			public const int GradientColorItem_android_color = 0;
			
			public const int GradientColorItem_android_offset = 1;
			
			public const int GradientColor_android_centerColor = 7;
			
			public const int GradientColor_android_centerX = 3;
			
			public const int GradientColor_android_centerY = 4;
			
			public const int GradientColor_android_endColor = 1;
			
			public const int GradientColor_android_endX = 10;
			
			public const int GradientColor_android_endY = 11;
			
			public const int GradientColor_android_gradientRadius = 5;
			
			public const int GradientColor_android_startColor = 0;
			
			public const int GradientColor_android_startX = 8;
			
			public const int GradientColor_android_startY = 9;
			
			public const int GradientColor_android_tileMode = 6;
			
			public const int GradientColor_android_type = 2;
			
			public static int[] SwipeRefreshLayout = new int[] {
					2130903073};
			
			public const int SwipeRefreshLayout_swipeRefreshLayoutProgressSpinnerBackgroundColor = 0;
			
			public static int[] TabWidget = new int[] {
					2130903048,
					2130903074,
					2130903075,
					2130903076,
					2130903077};
			
			public const int TabWidget_divider = 0;

			public const int TabWidget_tabLayout = 1;
			
			public const int TabWidget_tabStripEnabled = 2;
			
			public const int TabWidget_tabStripLeft = 3;
			
			public const int TabWidget_tabStripRight = 4;
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
