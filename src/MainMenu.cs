/*
 * Runs the main menu screen of a Unity scene. Start hides every menu and popup, opens Menu_Mypage,
 * and wires each button, toggle and polled value through UniRx, adding every subscription it makes
 * to this component so that all of them end when it is destroyed. Navigation works by name:
 * showMenu and showPopupWindow pick the GameObject in Menus or Popups whose name equals a Menu_ or
 * Popup_ constant. MenuStack keeps the menus covered by pushActiveMenu so that CommonReturn can
 * step back, and changeActiveMenu empties it for the top tabs. Server calls are UniRx observables
 * whose failures end in showError, and their results rebuild child rows under a root through
 * EtcHelper. A mission start opens a SharedMasterServerConnection, joins or creates a Photon room
 * filtered by mission, invitation and creator or rank, and on success loads the game scene while
 * the static MissionConnection keeps the connection open.
 */
namespace Renlenia
{
	using Davinci.Unity.Utils;
	using System;
	using System.Collections.Generic;
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Linq;
	using System.Text;
	using Renlenia.GameRoomMatchMakeHelper;
	using Renlenia.Helper;
	using UnityEngine.Advertisements;

    /// <summary>
    /// メインメニュー
    /// </summary>
    public partial class MainMenu : UniqueComponent<MainMenu>
	{
		/// <summary>
		/// Four rate table ids taken from gv constants, in this fixed order: specified single,
		/// specified multi, anyone single, anyone multi. The field initializer runs when the
		/// component is constructed, before Start or any handler can read the list.
		/// </summary>
		List<string> RateTableIds = new List<string>()
		{
			gv.SPECIFIED_MISSION_SINGLE_RATE_TABLE,
			gv.SPECIFIED_MISSION_MULTI_RATE_TABLE,
			gv.ANYONE_MISSION_SINGLE_RATE_TABLE,
			gv.ANYONE_MISSION_MULTI_RATE_TABLE
		};

        /// <summary>
        /// ダイヤ所持数
        /// </summary>
        [SerializeField]
		private Text MoneyText;

        /// <summary>
        /// ワクチン所持数
        /// </summary>
        [SerializeField]
		private Text VaccineText;

        /// <summary>
        /// スタミナアイコン表示
        /// </summary>
        [SerializeField]
		private Image[] StaminaIcons;

        /// <summary>
        /// 所持上限越え表示
        /// </summary>
        [SerializeField]
		private Text StaminaLimitOverValue;
		
        /// <summary>
        /// 所持状態アイコン
        /// </summary>
        [SerializeField]
		private Sprite OnHeart;

        /// <summary>
        /// 非所持状態アイコン
        /// </summary>
        [SerializeField]
		private Sprite OffHeart;

        /// <summary>
        /// 回復時刻表示
        /// </summary>
        [SerializeField]
		private Text StaminaRecoverTime;

        /// <summary>
        /// メニュー共通のルートノード
        /// </summary>
        [SerializeField]
		private GameObject MenuRoot;

        /// <summary>
        /// メニュー
        /// </summary>
        [SerializeField]
		private GameObject[] Menus;

        /// <summary>
        /// メニューの名前と各メニューのイベントの接続
        /// </summary>
        private Dictionary<string, string> MenuTitles;

        /// <summary>
        /// メニューの名前と各メニューの得点の接続
        /// </summary>
        private Dictionary<string, string> MenuDescriptions;

        /// <summary>
        /// アクティブメニュー
        /// </summary>
        private GameObject ActiveMenu;

        /// <summary>
        /// タイトル
        /// </summary>
        [SerializeField]
		private Text Title;

        /// <summary>
        /// 共通Returnボタン
        /// </summary>
        [SerializeField]
		private Button CommonReturn;

        /// <summary>
        /// ストーリーボタン
        /// </summary>
        [SerializeField]
		private Button StoryButton;

        /// <summary>
        /// フレンドランキングボタン
        /// </summary>
        [SerializeField]
		private Button FriendRankingButton;

        /// <summary>
        /// イベントボタン
        /// </summary>
        [SerializeField]
		private Button EventButton;

        /// <summary>
        /// クラスミッションボタン
        /// </summary>
        [SerializeField]
		private Button ClassMissionButton;

        /// <summary>
        /// RMCボタン
        /// </summary>
        [SerializeField]
		private Button RmcButton;

        /// <summary>
        /// コラボボタン
        /// </summary>
        [SerializeField]
		private Button CollaboButton;

        /// <summary>
        /// ニュースボタン
        /// </summary>
        [SerializeField]
		private Button NewsButton;

        /// <summary>
        /// プレゼント箱ボタン
        /// </summary>
        [SerializeField]
		private Button GiftButton;

        /// <summary>
        /// 戦績履歴ボタン
        /// </summary>
        [SerializeField]
		private Button StoryHistoryButton;

        /// <summary>
        /// イベントバナーのノードのルート
        /// </summary>
        [SerializeField]
		private GameObject EventBannerNodeRoot;

        /// <summary>
        /// ミッションの受付期限
        /// </summary>
        [SerializeField]
		private Text EventMissionTimeLimit;

        /// <summary>
        /// ミッションの開始から経過した時間
        /// </summary>
        [SerializeField]
		private Text EventMissionOpenText;

        /// <summary>
        /// サーバ接続人数
        /// </summary>
	    [SerializeField] 
		private Text ConnectedPlayerCountText;

        /// <summary>
        /// ActiveText
        /// </summary>
        [SerializeField]
		private GameObject ActiveIndicate;

        /// <summary>
        /// 被弾チャンス発生メニューボタン
        /// </summary>
        [SerializeField]
		private Button BonusChanceOnMissionMenuButton;

        /// <summary>
        /// ミッションボタン
        /// </summary>
        [SerializeField]
		private Button Mission;

        /// <summary>
        /// マイページボタン
        /// </summary>
        [SerializeField]
		private Button Mypage;

        /// <summary>
        /// 兵団の表
        /// </summary>
        [SerializeField]
		private Button Team;

        /// <summary>
        /// ショップボタン
        /// </summary>
        [SerializeField]
		private Button Shop;

        /// <summary>
        /// そのほかボタン
        /// </summary>
        [SerializeField]
		private Button Other;

        /// <summary>
        /// ランキングのノードのルート
        /// </summary>
        [SerializeField]
		private GameObject RankingMemberNodeRoot;

        /// <summary>
        /// アクティヴィティ表示のスクロールビューコンポーネント一覧
        /// </summary>
        [SerializeField]
		private ScrollRect ActivityScrollView;

        /// <summary>
        /// アクティヴィティスクロールのルート
        /// </summary>
        [SerializeField]
		private GameObject ActivityLogRoot;

        /// <summary>
        /// ランキングボタン
        /// </summary>
        [SerializeField]
		private Button RankingMissionRankingButton;

        /// <summary>
        /// イベントランキングボタン
        /// </summary>
        [SerializeField]
		private Button EventRankingButton;

        /// <summary>
        /// トロフィーランキングボタン
        /// </summary>
        [SerializeField]
		private Button TrophyRankingButton;

        /// <summary>
        /// ミッションランキングドロップダウンメニュー
        /// </summary>
        [SerializeField]
		private Dropdown PastRankingMissionDropdown;

        /// <summary>
        /// イベントランキングドロップダウンメニュー
        /// </summary>
        [SerializeField]
		private Dropdown PastEventDropdown;

        /// <summary>
        /// トロフィーボタン
        /// </summary>
        [SerializeField]
		private Button TrophyButton;

        /// <summary>
        /// メンバーフィルタードロップダウンメニュー
        /// </summary>
        [SerializeField]
		private Dropdown MemberFilterDropdown;

        /// <summary>
        /// アバター変更ボタン
        /// </summary>
        [SerializeField]
		private Button ChangeAvatar;

        /// <summary>
        /// マイプロフィール
        /// </summary>
        [SerializeField]
		private Profile MyProfile;

        /// <summary>
        /// 武器セレクトフィルターボタン
        /// </summary>
        [SerializeField]
		private Button FilterWeaponButton;

        /// <summary>
        /// 武器ショップボタン
        /// </summary>
        [SerializeField]
		private Button WeaponShopButton;

        /// <summary>
        /// アバターショップボタン
        /// </summary>
        [SerializeField]
		private Button AvatarShopButton;

        /// <summary>
        /// Z-CoinShopボタン
        /// </summary>
        [SerializeField]
		private Button ZCoinShopButton;

        /// <summary>
        /// ワクチンショップボタン
        /// </summary>
        [SerializeField]
		private Button VaccineShopButton;

        /// <summary>
        /// ワクチンショップ内のVaccine単体購入ボタン
        /// </summary>
        [SerializeField]
		private Button VaccineShopSelectVaccineButton;

        /// <summary>
        /// ワクチンショップ内のVaccine接続商品の購入ボタン
        /// </summary>
        [SerializeField]
		private Button VaccineShopSelectSetButton;

        /// <summary>
        /// 特定商取引法ボタン
        /// </summary>
        [SerializeField]
		private Button SCTShopButton;

        /// <summary>
        /// 武器選択メニュー
        /// </summary>
        [SerializeField]
		private WeaponSelectMenu WeaponSelectMenu;

        /// <summary>
        /// 武器素材メニュー
        /// </summary>
        [SerializeField]
		private WeaponStrengthenMenu WeaponStrengthenMenu;

        /// <summary>
        /// コミュニティボタン
        /// </summary>
        [SerializeField]
		private Button Community;

        /// <summary>
        /// ヘルプボタン
        /// </summary>
        [SerializeField]
		private Button Help;

        /// <summary>
        /// プライバシーポリシーボタン
        /// </summary>
        [SerializeField]
		private Button PrivacyPolicy;

        /// <summary>
        /// お問い合わせボタン
        /// </summary>
        [SerializeField]
		private Button Inquiry;

        /// <summary>
        /// クレジットボタン
        /// </summary>
        [SerializeField]
		private Button Credit;

        /// <summary>
        /// EVERYPLAYボタン
        /// </summary>
        [SerializeField]
		private Button Everyplay;

        /// <summary>
        /// 引継ぎボタン
        /// </summary>
        [SerializeField]
		private Button Transfer;

        /// <summary>
        /// 招待コードと招待もしくはその取得画面ボタン
        /// </summary>
        [SerializeField]
		private Button InviteAndCodeButton;

        /// <summary>
        /// プレイヤーIDに対して引継ぎパスワードを入力して引き継ぎ申請をする（他人での申請）
        /// </summary>
        [SerializeField]
		private InputField Password;

        /// <summary>
        /// 引継ぎ申請の他人での申請に実際に申請を行うボタン（ID・パスを入力して実際に引継ぎをするボタン）
        /// </summary>
        [SerializeField]
		private Button TransferOk;

        /// <summary>
        /// 友達紹介ボタン
        /// </summary>
        [SerializeField]
		private Button InviteFriendButton;

        /// <summary>
        /// 入力コード登録ボタン
        /// </summary>
        [SerializeField]
		private Button InputCodeButton;

        /// <summary>
        /// LINEで招待するボタン
        /// </summary>
        [SerializeField]
		private Button InviteLINEButton;

        /// <summary>
        /// 招待コードの入力field
        /// </summary>
        [SerializeField]
		private InputField CodeField;

        /// <summary>
        /// 招待コードの送信ボタン
        /// </summary>
        [SerializeField]
		private Button SendCodeButton;

        /// <summary>
        /// クリックガードをかけるゲームオブジェクト
        /// </summary>
        [SerializeField]
		private GameObject Clickguard;

        // Popup_

        /// <summary>
        /// ポップアップ共通のルートノード
        /// </summary>
        [SerializeField]
		private GameObject PopupRoot;

        /// <summary>
        /// ポップアップ
        /// </summary>
        [SerializeField]
		private GameObject[] Popups;

        /// <summary>
        /// アクティブなポップアップ
        /// </summary>
        [SerializeField]
		private GameObject ActivePopup;

        /// <summary>
        /// 最終確認画面のOkボタン.
        /// </summary>
        [SerializeField]
		private Button ConfirmTransferOk;

        /// <summary>
        /// 最終確認画面のプレイヤー名.
        /// </summary>
        [SerializeField]
		private Text TransferId;

        /// <summary>
        /// 最終確認画面のパスワード
        /// </summary>
        [SerializeField]
		private Text ResultPassword;

        /// <summary>
        /// ランキング表示ボタン
        /// </summary>
        [SerializeField]
		private Button MissionRankingButton;

        [SerializeField]
	    private GameObject MissionSingle;

        [SerializeField]
	    private GameObject MissionMulti;

        [SerializeField]
	    private GameObject MissionSingleAndMulti;

        /// <summary>
        /// ミッション開始ボタン（ソロ）
        /// </summary>
        [SerializeField]
		private Button MissionSingleStartButton;

        /// <summary>
        /// ミッション開始ボタン（マルチ・選択）
        /// </summary>
        [SerializeField]
		private Button MissionMultiSpecifyStartButton;

        /// <summary>
        /// ミッション開始ボタン（マルチ・協力したい人募集）
        /// </summary>
        [SerializeField]
		private Button MissionMultiAnyoneStartButton;

        /// <summary>
        /// ストーリーのミッション開始ボタン（ソロ）
        /// </summary>
        [SerializeField]
		private Button MissionSingleStartButtonForStory;

        /// <summary>
        /// ストーリーのミッション開始ボタン（マルチ）
        /// </summary>
        [SerializeField]
		private Button MissionMultiStartButtonForStory;

        /// <summary>
        /// ミッション名表示
        /// </summary>
        [SerializeField]
		private Text MissionName;

        /// <summary>
        /// 表示するミッションの種類
        /// </summary>
        [SerializeField]
		private GameObject[] MissionTypes;

        /// <summary>
        /// 自分のランキング順位表示
        /// </summary>
        [SerializeField]
		private Text MyRank;

        /// <summary>
        /// 自分のハイスコア表示
        /// </summary>
        [SerializeField]
		private Text HighScore;

        /// <summary>
        /// ミッションクリア条件の文言
        /// </summary>
        [SerializeField]
		private Text MissionClearingConditionis;

        /// <summary>
        /// 表示対象のミッション種類
        /// </summary>
        [SerializeField]
		private GameObject[] MissionDetailCategory;

        /// <summary>
        /// 表示対象のミッションの出撃武器枠
        /// </summary>
        [SerializeField]
	    private SlotIcon[] MissionWeaponSlot;

        /// <summary>
        /// 無料ミッションのルート概要表示親オブジェクト
        /// </summary>
        [SerializeField]
		private GameObject MissionDetailRouteParent;

        /// <summary>
        /// ミッションルート達成状況表示アイコン
        /// </summary>
        [SerializeField]
		private List<GameObject> MissionDetailCompleteRouteIcons;

        /// <summary>
        /// ミッションルート達成状況表示テキスト
        /// </summary>
        [SerializeField]
		private List<Text> MissionDetailCompleteRouteText;

        /// <summary>
        /// サブミッション表示領域
        /// </summary>
        [SerializeField]
		private GameObject SubMissionArea;

        /// <summary>
        /// サブミッション報酬
        /// </summary>
        [SerializeField]
		private Text SubMissionRewardText;

        /// <summary>
        /// サブミッション条件
        /// </summary>
        [SerializeField]
		private Text SubMissionText;

        /// <summary>
        /// イベント参加ボタン
        /// </summary>
        [SerializeField]
		private Button JoinEventButton;

        /// <summary>
        /// ランキング確認ボタン
        /// </summary>
        [SerializeField]
		private Button ConfirmRankingButton;

        /// <summary>
        /// イベントハイスコア表示
        /// </summary>
        [SerializeField]
	    private Text EventHighScore;

        /// <summary>
        /// イベント詳細表示ボタン
        /// </summary>
        [SerializeField]
		private Button ToEventDetail;

        /// <summary>
        /// クラスミッションの兵長の文章
        /// </summary>
        [SerializeField]
		private Text[] ClassMissionSerifText;

        /// <summary>
        /// クラスミッションの次のクラス表示
        /// </summary>
        [SerializeField]
		private Text ClassMissionNextClassText;

        /// <summary>
        /// クラスポイント数表示
        /// </summary>
        [SerializeField]
		private Text ClassMissionClassPointText;

        /// <summary>
        /// クラスダウンまでの時間表示
        /// </summary>
        [SerializeField]
		private Text ClassMissionClassDownTimeText;

        /// <summary>
        /// クラスダウンまでの時間テキスト表示
        /// </summary>
        [SerializeField]
		private Text ClassMissionClassDownTimeLabelText;

        /// <summary>
        /// 残り出撃回数表示
        /// </summary>
        [SerializeField]
		private Text ClassMissionLimitPlayCountText;

        /// <summary>
        /// クラスポイントの進捗ゲージ
        /// </summary>
        [SerializeField]
		private Slider ClassMissionClassPointSlider;

        /// <summary>
        /// クラス一覧アイコン
        /// </summary>
        [SerializeField]
		private GameObject[] ClassMissionIcons;

        /// <summary>
        /// クラスアップボタン
        /// </summary>
        [SerializeField]
		private Button ClassMissionClassUpButton;

        /// <summary>
        /// ランキングのノードのルート
        /// </summary>
        [SerializeField]
		private GameObject RankingNodeRoot;

        /// <summary>
        /// トップボタン
        /// </summary>
        [SerializeField]
		private Button RankingTopButton;

        /// <summary>
        /// フレンドボタン
        /// </summary>
        [SerializeField]
		private Button RankingFriendButton;

        /// <summary>
        /// 自分ボタン
        /// </summary>
        [SerializeField]
		private Button RankingSelfButton;

        /// <summary>
        /// 相棒のノードのルート
        /// </summary>
        [SerializeField]
		private GameObject PartnerNodeRoot;

        /// <summary>
        /// ミッション出撃時の助っ人選択ボタン（フレンド）
        /// </summary>
        [SerializeField]
		private Button MissionPartnarSelectFriend;

        /// <summary>
        /// ミッション出撃時の助っ人選択ボタン（兵団）
        /// </summary>
        [SerializeField]
		private Button MissionPartnarSelectTeam;

        /// <summary>
        /// アバターセレクトメニューのコンポーネント
        /// </summary>
        [SerializeField]
		private AvatarSelectMenu AvatarSelectMenu;

        /// <summary>
        /// 装備中のアバター
        /// </summary>
        [SerializeField]
		private Text EquipAvatarText;

        /// <summary>
        /// アバター説明
        /// </summary>
        [SerializeField]
		private Text EquipAvatarSkillText;

        /// <summary>
        /// アバターレア度
        /// </summary>
        [SerializeField]
		private Text EquipAvatarBrandText;

        /// <summary>
        /// アバター入れ替え
        /// </summary>
        [SerializeField]
		private Button EquippedChange;

        /// <summary>
        /// フレンドのノードのルート
        /// </summary>
        [SerializeField]
		private GameObject FriendNodeRoot;

        /// <summary>
        /// 一覧を見る（フレンドリストを見る or フレンド検索を行う）
        /// </summary>
        [SerializeField]
        private Button FriendListButton;

        /// <summary>
        /// 受諾待ち
        /// </summary>
        [SerializeField]
        private Button WaitAcceptButton;

        /// <summary>
        /// 申請している
        /// </summary>
        [SerializeField]
        private Button HoldOtherRequestButton;

        /// <summary>
        /// フレンドメニューの説明文
        /// </summary>
        [SerializeField]
        private Text FriendMenuDescription;

        /// <summary>
        /// フレンド救援一括送信ボタン
        /// </summary>
        [SerializeField]
        private Button SendReliefAllButton;


        /// <summary>
        /// ガチャアニメーション用画像一覧
        /// </summary>
        [SerializeField]
		private List<Image> GachaAnimationImages;

        // ガチャアニメーション
        [SerializeField]
		private Animation GachaAnimation;

        /// <summary>
        /// ガチャで取得した引用の装飾画像
        /// </summary>
        [SerializeField]
        private Image GachaGetAnimationImage;

        /// <summary>
        /// ガチャで取得した武器アニメーション
        /// </summary>
        [SerializeField]
        private Animation GachaGetAnimation;

        /// <summary>
        /// stage banner アニメーション
        /// </summary>
        [SerializeField]
        private Animation StoryStartAnimation;

        /// <summary>
        /// ミッションリザルトのルートコンポーネント
        /// </summary>
        [SerializeField]
		private RankingResultWindow RankingResult;

        /// <summary>
        /// イベントバナーメニューのルート
        /// </summary>
        [SerializeField]
        private EventBannerSelectMenu EventBannerSelectMenu;

        /// <summary>
        /// イベントバナー画像
        /// </summary>
        [SerializeField]
        private Image EventBanner;

        /// <summary>
        /// InfoTitle
        /// </summary>
        [SerializeField]
		private Text EventTitle;

        /// <summary>
        /// 獲得予想
        /// </summary>
        [SerializeField]
		private Text EventAchievePoint;

        /// <summary>
        /// イベント画面からミッションに移動するボタン
        /// </summary>
        [SerializeField]
		private Button EventToMissionButton;

        /// <summary>
        /// EventDescriptionBaseInfo
        /// </summary>
        [SerializeField]
		private Text EventDescriptionBaseInfo;

        /// <summary>
        /// 報酬へボタン
        /// </summary>
        [SerializeField]
		private Button EventToRankingRewardButton;

        /// <summary>
        /// 報酬へボタン
        /// </summary>
        [SerializeField]
	    private Button EventToAchieveRewardButton;

        /// <summary>
        /// E Event Detail Banner
        /// </summary>
        [SerializeField]
	    private Image EventDetailBanner;

        /// <summary>
        /// EventDetailName
        /// </summary>
        [SerializeField]
	    private Text EventDetailName;

        /// <summary>
        /// EventDetailLinkButtonTop
        /// </summary>
        [SerializeField]
	    private Button EventDetailLinkButtonTop;

        /// <summary>
        /// EventDetailLinkButtonBottom
        /// </summary>
        [SerializeField]
	    private Button EventDetailLinkButtonBottom;

        /// <summary>
        /// EventDetailDescription
        /// </summary>
        [SerializeField]
	    private Text EventDetailDescription;

        /// <summary>
        /// EventDetailFeaturedWeapon
        /// </summary>
        [SerializeField]
	    private Image EventDetailFeaturedWeapon;

        /// <summary>
        /// EventDetailPurpose
        /// </summary>
        [SerializeField]
	    private Text EventDetailPurpose;

        /// <summary>
        /// ゲリライベント進捗ゲージノードのルート
        /// </summary>
        [SerializeField]
		private GameObject GuerrillaInfo;

        /// <summary>
        /// ゲリライベント総スコアパーセンテージ
        /// </summary>
        [SerializeField]
		private Text GuerrillaEventProgress;

        /// <summary>
        /// ゲリライベント総スコア進捗ゲージ
        /// </summary>
        [SerializeField]
        private Slider GuerrillaEventProgressSlider;

        /// <summary>
        /// ゲリライベント終了期限
        /// </summary>
        [SerializeField]
		private Text GuerrillaEventTimeLimit;

        [SerializeField]
		private Animation GuerrillaClearAnimation;

        /// <summary>
        /// MissionName
        /// </summary>
        [SerializeField]
		private Text EventName;

        /// <summary>
        /// EventDescription
        /// </summary>
        [SerializeField]
		private Text EventDescription;

        /// <summary>
        /// EventPurpose
        /// </summary>
        [SerializeField]
		private Text EventPurpose;

        /// <summary>
        /// Returnボタン
        /// </summary>
        [SerializeField]
		private Button ReturnFromEvent;

        /// <summary>
        /// ランキングボタン
        /// </summary>
        [SerializeField]
		private Button Ranking;

        /// <summary>
        /// イベントミッション紹介アニメーション
        /// </summary>
        [SerializeField]
		private Animation EventStartAnimation;

        /// <summary>
        /// イベント終了アニメーション
        /// </summary>
        [SerializeField]
		private Animation EventEndAnimation;

        /// <summary>
        /// ソロプレイの場合のミッション詳細へのリンクボタン
        /// </summary>
        [SerializeField]
		private Button SingleEventMissionDetailButton;

        /// <summary>
        /// ランキングボタン (イベント用)
        /// </summary>
        [SerializeField]
		private Button EventRanking;

        /// <summary>
        /// 報酬ボタン
        /// </summary>
        [SerializeField]
		private Button EventRankingReward;

        /// <summary>
        /// EventMissionPlayText
        /// </summary>
        [SerializeField]
		private Text MissionPlayText;

        /// <summary>
        /// イベントの残り期間を表示する場所
        /// </summary>
        [SerializeField]
	    private Text EventEndText;
		
        /// <summary>
        /// RankingRewardName
        /// </summary>
        [SerializeField]
	    private Text EventRankingRewardName;

        /// <summary>
        /// RankingRewardDescription
        /// </summary>
        [SerializeField]
	    private Text EventRankingRewardDescription;

        /// <summary>
        /// RankingRewardFeaturedWeapon
        /// </summary>
        [SerializeField]
	    private Image EventRankingRewardFeaturedWeapon;

        /// <summary>
        /// RankingRewardPurpose
        /// </summary>
        [SerializeField]
	    private Text EventRankingRewardPurpose;

        /// <summary>
        /// 報酬のノードのルート
        /// </summary>
        [SerializeField]
	    private GameObject AchieveRewardNodeRoot;

        /// <summary>
        /// 購入するダイヤ
        /// </summary>
        [SerializeField]
		private Text RosesMessage;

        [SerializeField]
		private Text RosesMessage2;

        [SerializeField]
		private Text RosesMessage3;

        /// <summary>
        /// アニメーション
        /// </summary>
        [SerializeField]
		private Animation BuyWeaponAnimation;

        [SerializeField]
		private SlotIcon[] ResetWeaponSlotIcons;

        [SerializeField]
		private Button WeaponSlotResetCloseButton;

        [SerializeField]
		private Text WeaponSlotResetCaption;

        [SerializeField]
		private Button GachaButton;
		
        [SerializeField]
		private Button TicketGachaButton;

        [SerializeField]
		private Button ResetWeaponSlot;

        /// <summary>
        /// 兵器素材交換ボタン (shop)
        /// </summary>
        [SerializeField]
		private Button ExchangeStrengthenItemButton;

        /// <summary>
        /// 期間限定武器ボタン (shop)
        /// </summary>
        [SerializeField]
		private Button LimitedWeaponShopButton;

        [SerializeField]
		private Button GachaYesButton;

        [SerializeField]
		private Button GachaNoButton;

        [SerializeField]
		private Text BuyWeaponConfirmMessage;

        [SerializeField]
		private Text BuyWeaponCharacterMessage;

        [SerializeField]
		private GameObject GachaLineupNodeRoot;

        [SerializeField]
		private GameObject TicketGachaNodeRoot;

        [SerializeField]
		private GameObject ExchangeStrengthenItemNodeRoot;

        [SerializeField]
		private GameObject ShopWeaponScrollView;

        [SerializeField]
		private GameObject TicketGachaScrollView;

        [SerializeField]
		private Text ShopStrengthenItemCount;
		
 		[SerializeField]
		private Sprite GachaDetailImageDefault;

        [SerializeField]
		private Text GachaDetailName;

        [SerializeField]
		private Text GachaDetailSkillName;

        [SerializeField]
		private Text GachaLevelUp;

        [SerializeField]
		private Text GachaSkillUp;

        [SerializeField]
		private Button GachaDetailCloseButton;

        [SerializeField]
		private Animation GachaDetailLevelup;

        [SerializeField]
		private Animation GachaDetailSkillLevelup;

        [SerializeField]
		private Animation GachaDetailNewWeapon;

        [SerializeField]
		private GameObject GachaDetailStrengthenStatus;

        [SerializeField]
		private GameObject GachaDetailAttackByMovieAds;

        [SerializeField]
		private GameObject GachaDetailMaxAmmoByMovieAds;

        [SerializeField]
		private GameObject GachaDetailIntervalByMovieAds;

        [SerializeField]
		private GameObject GachaDetailReloadingTimeByMovieAds;

        [SerializeField]
		private GameObject GachaDetailAccuracyByMovieAds;

        [SerializeField]
		private GameObject GachaDetailRecoilByMovieAds;

        [SerializeField]
		private GameObject GachaDetailComboIntervalByMovieAds;

        [SerializeField]
		private Text GachaDetailStrengthenLevel;

        [SerializeField]
		private Text GachaDetailStatusRankAttack;

        [SerializeField]
		private Text GachaDetailStatusRankMaxAmmo;

        [SerializeField]
		private Text GachaDetailStatusRankInterval;

        [SerializeField]
		private Text GachaDetailStatusRankReloadingTime;

        [SerializeField]
		private Text GachaDetailStatusRankAccuracy;

        [SerializeField]
		private Text GachaDetailStatusRankRecoil;

        [SerializeField]
		private Text GachaDetailStatusRankComboInterval;

        [SerializeField]
		private GameObject GachaDetailArrowAttack;

        [SerializeField]
		private GameObject GachaDetailArrowMaxAmmo;

        [SerializeField]
		private GameObject GachaDetailArrowInterval;

        [SerializeField]
		private GameObject GachaDetailArrowReloadingTime;

        [SerializeField]
		private GameObject GachaDetailArrowAccuracy;

        [SerializeField]
		private GameObject GachaDetailArrowRecoil;

        [SerializeField]
		private GameObject GachaDetailArrowComboInterval;

        [SerializeField]
		private GameObject GachaDetailSkillStrengthenStatus;

        [SerializeField]
		private Text GachaDetailSkillLevel;

        [SerializeField]
		private Text GachaDetailSkillEffectiveValue;

        [SerializeField]
		private Text GachaDetailSkillEffectiveTime;

        [SerializeField]
		private GameObject GachaDetailArrowSkillEffectiveValue;

        [SerializeField]
		private GameObject GachaDetailArrowSkillEffectiveTime;

        [SerializeField]
		private Button GachaWeaponInfoButton;

        [SerializeField]
		private GameObject GachaWeaponNodeRoot;

        [SerializeField]
		private GameObject ZCoinNodeRoot;

        /// <summary>
        /// Z-Coin所持数表示
        /// </summary>
        [SerializeField]
		private Text JonniesMessage;

        /// <summary>
        /// 実際に表示するアクティブなバナー用メッセージ
        /// </summary>
        private string ActiveRosesMessage;

        /// <summary>
        /// 実際に表示するアクティブなジョニーズ用バナー用メッセージ
        /// </summary>
        private string ActiveJonniesMessage;

        /// <summary>
        /// showAvatarShop fills this second AvatarSelectMenu from gv.PossessionAvatarList. It is
        /// separate from AvatarSelectMenu, whose SelectNode stream drives the equip panel in Start.
        /// </summary>
        [SerializeField]
		private AvatarSelectMenu DisplayAvatarListMenu;

        [SerializeField]
		private Text BuySelectAvatarName;

        [SerializeField]
		private Text BuySelectAvatarSkillText;

        [SerializeField]
		private Text BuyAvatarPriceText;

        /// <summary>
        /// ブランドの表示
        /// </summary>
        [SerializeField]
		private Text BuyAvatarBrandText;

        /// <summary>
        /// ボタン（購入・不足）
        /// </summary>
        [SerializeField]
		private Button BuyAvatarButton;

        /// <summary>
        /// ボタンに使用予定の画像（購入・不足）
        /// </summary>
        [SerializeField]
		private Sprite[] BuyAvatarButtonImage;

        /// <summary>
        /// ボタンに使用予定の画像（購入・不足）
        /// </summary>
        [SerializeField]
		private Image[] BuyAvatarButtonIconImage;

        [SerializeField]
		private GameObject VaccineNodeRoot;

        /// <summary>
        /// プレゼント件数バッジ（隣へくっつける）
        /// </summary>
        [SerializeField]
		private GameObject GiftBadge;

        /// <summary>
        /// プレゼント件数表示テキスト
        /// </summary>
        [SerializeField]
		private Text GiftBadgeText;

        /// <summary>
        /// 一括受け取りボタン
        /// </summary>
        [SerializeField]
		private Button ReceiveAllGiftButton;

        /// <summary>
        /// プレゼントのノードのルート
        /// </summary>
        [SerializeField]
		private GameObject GiftNodeRoot;

        /// <summary>
        /// トロフィーのノードのルート
        /// </summary>
        [SerializeField]
		private GameObject TrophyNodeRoot;

        /// <summary>
        /// テキストのスクロールの移動可能範囲を作る親オブジェクト
        /// </summary>
        [SerializeField]
		private GameObject ScrollView;

        [SerializeField]
		private Text Information;

        [SerializeField]
		private Button LineInfoButton;

        /// <summary>
        /// ↑テキストの入ってる物の横幅縦幅
        /// </summary>
        private Vector2 scrollSize;

        /// <summary>
        /// ↑テキストの入ってる物の初期位置
        /// </summary>
		private Vector3 labelStartPosition;

        /// <summary>
        ///テキストスクロールの経過時間
        /// </summary>
        private float timer;

        /// <summary>
        ///テキストスクロールのスピード
        /// </summary>
        private const float InformationScrollSpeed = 600f;

        [SerializeField]
		private Text InformationDescription;

        [SerializeField]
		private Button InformationEventButton;

        [SerializeField]
		private Text InformationEventButtonName;

        /// <summary>
        /// お洋服バッジ.
        /// </summary>
        [SerializeField]
		private GameObject BadgeGlobalMenuMypage;

        /// <summary>
        /// お洋服バッジ.
        /// </summary>
        [SerializeField]
		private GameObject BadgeMenuMypageFriend;

        /// <summary>
        /// フレンド一覧の申請があるバッジ
        /// </summary>
        [SerializeField]
        private GameObject BadgeMenuFriendList;

        /// <summary>
        /// 受取制限数
        /// </summary>
        private const int Limit_Recive_Gift_Count = 50;

        /// <summary>
        /// 狙われた人数が集計されていない（イベント開催時、イベント期間開始後ごくわずかな間だけ起きうる）.
        /// </summary>
        private const int Ranking_Not_Finished = -1;

        /// <summary>
        /// プレイしていない.
        /// </summary>
        private const int Ranking_Not_Play = 0;

        /// <summary>
        /// 指定したイベントが開催されていない場合、もしくは指定したイベントが終了しているか短時間に指定したイベントの情報が存在しないため終了日までのシーズンを取得できなかった場合.
        /// </summary>
        private const int Ranking_Event_Not_Finished_Or_Not_Opened = -1;

        /// <summary>
        /// 日付が変わってから新規Menu表示する際の表示までのディレイ.
        /// </summary>
        private const float Delay_Of_Next_Animation = 3.0f;

        /// <summary>
        /// ChangeMenuに使用するメニュー名定義＆通常ポップアップ＆コマンド.
        /// </summary>
        private const string Menu_Mission = "Menu_Mission";
        /// <summary>
        /// Each of these name constants, like Menu_Mission above, holds the exact text of its own
        /// identifier. showMenu compares that text with GameObject.name of each entry in Menus, so
        /// renaming a menu object in the scene without changing its constant makes First throw the
        /// next time that menu is opened.
        /// </summary>
        private const string Menu_Mission_Detail = "Menu_Mission_Detail";
        private const string Menu_Mission_Select_Partner = "Menu_Mission_Select_Partner";
        private const string Menu_Mission_Ranking = "Menu_Mission_Ranking";
        private const string Menu_Mission_Class_Mission = "Menu_Mission_Class_Mission";
        private const string Menu_Mission_Story_History = "Menu_Mission_Story_History";
        private const string Menu_Mission_Guerrilla_Event_Detail = "Menu_Mission_Guerrilla_Event_Detail";
        private const string Menu_Mission_RMC = "Menu_Mission_RMC";
        private const string Menu_Mission_Event = "Menu_Mission_Event";
        private const string Menu_Mission_Event_Ranking_Reward = "Menu_Mission_Event_Ranking_Reward";
        private const string Menu_Mission_Event_Achieve_Reward = "Menu_Mission_Event_Achieve_Reward";
        private const string Menu_Mypage = "Menu_Mypage";
        private const string Menu_Mypage_Friend = "Menu_Mypage_Friend";
        private const string Menu_Mypage_Change_Player_Avatar = "Menu_Mypage_Change_Player_Avatar";
        private const string Menu_Ranking = "Menu_Ranking";
        private const string Menu_Shop = "Menu_Shop";
        private const string Menu_Shop_Weapon = "Menu_Shop_Weapon";
        private const string Menu_Shop_Exchange_Strengthen_Item = "Menu_Shop_Exchange_Strengthen_Item";
        private const string Menu_Shop_Buy_Weapon = "Menu_Shop_Buy_Weapon";
        private const string Menu_Shop_Weapon_Lineup = "Menu_Shop_Weapon_Lineup";
        private const string Menu_Shop_Weapon_Select_Ticket = "Menu_Shop_Weapon_Select_Ticket";
        private const string Menu_Shop_Avatar = "Menu_Shop_Avatar";
        private const string Menu_Shop_ZCoin = "Menu_Shop_ZCoin";
        private const string Menu_Shop_Vaccine = "Menu_Shop_Vaccine";
        private const string Menu_Shop_Specified_Commercial_Transaction = "Menu_Shop_Specified_Commercial_Transaction";
        private const string Menu_Other = "Menu_Other";
        private const string Menu_Other_Terms_Of_Service = "Menu_Other_Terms_Of_Service";
        private const string Menu_Other_Privacy_Policy = "Menu_Other_Privacy_Policy";
        private const string Menu_Other_Credit = "Menu_Other_Credit";
        private const string Menu_Other_Transfer = "Menu_Other_Transfer";
        private const string Menu_Other_Invite_And_Code = "Menu_Other_Invite_And_Code";
        private const string Menu_Other_Invite_And_Code_Friend_Invite = "Menu_Other_Invite_And_Code_Friend_Invite";
        private const string Menu_Other_Invite_And_Code_Input_Code = "Menu_Other_Invite_And_Code_Input_Code";
        private const string Menu_Information_Detail = "Menu_Information_Detail";
        private const string Menu_Weapon_Detail = "Menu_Weapon_Detail";
        private const string Menu_Weapon_Strengthen = "Menu_Weapon_Strengthen";
        private const string Menu_GiftBox = "Menu_GiftBox";
        private const string Menu_Ranking_Trophy = "Menu_Ranking_Trophy";
        private const string Menu_Single_Scroll_Window = "Menu_Single_Scroll_Window";
        private const string Menu_Community = "Menu_Community";
        private const string Menu_Collaboration_Ca = "Menu_Collaboration_Ca";

        /// <summary>
        /// Popup names follow the same rule against Popups through showPopupWindow. Only one popup
        /// is active at a time, because showing a popup first hides ActivePopup.
        /// </summary>
        private const string Popup_Mission_Select = "Popup_Mission_Select";
        private const string Popup_Confirm_Transfer = "Popup_Confirm_Transfer";
        private const string Popup_Change_Player_Name = "Popup_Change_Player_Name";
        private const string Popup_Change_Player_Avatar_Check = "Popup_Change_Player_Avatar_Check";
        private const string Popup_Change_Weapon_Check = "Popup_Change_Weapon_Check";
        private const string Popup_User_Ranking_Info = "Popup_User_Ranking_Info";
        private const string Popup_Mission_Friend_Select = "Popup_Mission_Friend_Select";
        private const string Popup_Mission_Team_Partner_Select = "Popup_Mission_Team_Partner_Select";
        private const string Popup_Other_Friend_Request_By_Id = "Popup_Other_Friend_Request_By_Id";
        private const string Popup_Guerrilla_Clear_Reward = "Popup_Guerrilla_Clear_Reward";
        private const string Popup_Gacha_Detail = "Popup_Gacha_Detail";
        private const string Popup_Buy_Weapon_Confirm = "Popup_Buy_Weapon_Confirm";
        private const string Popup_Input_Invite_Code_Reward = "Popup_Input_Invite_Code_Reward";
        private const string Popup_Weapon_Slot_Reset = "Popup_Weapon_Slot_Reset";
        private const string Popup_Mission_Partnar_Select = "Popup_Mission_Partnar_Select";
        private const string Popup_Mission_Event_Detail = "Popup_Mission_Event_Detail";
        private const string Popup_Information = "Popup_Information";
        private const string Popup_Event_Reward = "Popup_Event_Reward";
        private const string Popup_Shop_Weapon_Gacha_Lineup = "Popup_Shop_Weapon_Gacha_Lineup";
        private const string Popup_Information_List = "Popup_Information_List";
        private const string Popup_Weapon_Gacha = "Popup_Weapon_Gacha";

        /// <summary>
        /// Tutorialを完了しているか
        /// </summary>
        private const string Tutorial_Is_Completed = "tutorial_is_completed";

        /// <summary>
        /// 受付無効ディレイ.
        /// </summary>
        private const float Input_Invalid_Period = 0.5f;
		
        private const string WS0010001 = "WS0010001";
        private const int Slot_Interval_Frame = 60;

        private const int One_Second = 60;
        private const double Convert_Second = 60d;
        private const int Count_Down_Recover_Minute = 14;
        private const int Count_Down_Recover_Second = 59;

        private bool IsNextDay;

        /// <summary>
        /// 日付変わった際初回ログインで各種アニメーション済みか？
        /// </summary>
        private bool playedAllAnimationAtLogin;

        /// <summary>
        /// 武器の購入もしくは強化「しようとした」場合にtrue.結果は問わない.
        /// </summary>
        private bool IsSuccessBuyOrStrengthenWeapon;

        /// <summary>
        /// コマーシャルイベント表示中.
        /// </summary>
        private bool IsShowCommercialEvent;
		
        /// <summary>
        /// コマーシャル武器ショップ表示中.
        /// </summary>
        private bool IsShowCommercialWeaponShop;

        /// <summary>
        /// コマーシャルRMCイベント表示中.
        /// </summary>
        private bool IsShowCommercialRMCEvent;
		
        /// <summary>
        /// コマーシャルイベント表示からイベント遷移中.
        /// </summary>
        private bool IsLinkCommercialEvent;
		
        /// <summary>
        /// コマーシャル武器ショップ表示から武器ショップ遷移中.
        /// </summary>
        private bool IsLinkCommercialWeaponShop;

        /// <summary>
        /// コマーシャルRMCイベント表示からRMC遷移中.
        /// </summary>
        private bool IsLinkCommercialRMCEvent;

        /// <summary>
        /// アバター（兵長）のセリフ
        /// </summary>
        [SerializeField]
	    private GameObject ContentsNodeRoot;

        /// <summary>
        /// 説明書ルートノード
        /// </summary>
        [SerializeField]
	    private GameObject HelpItemNodeRoot;

        /// <summary>
        /// 説明書デフォルト画像
        /// </summary>
        [SerializeField]
	    private Sprite DefaultSelectedHelpItemImage;

        /// <summary>
        /// 説明書選択画像
        /// </summary>
        [SerializeField]
	    private Image SelectedHelpItemImage;

        /// <summary>
        /// 説明書説明
        /// </summary>
        [SerializeField]
	    private Text SelectedHelpItemDescription;

        /// <summary>
        /// クラスダウンのお知らせノードのルート
        /// </summary>
        [SerializeField]
		private GameObject ClassDown;

        /// <summary>
        /// クラス一覧アイコン
        /// </summary>
        [SerializeField]
		private GameObject[] ClassDownIcons;

        /// <summary>
        /// 被弾チャンス広告視聴による発生メニュー
        /// </summary>
        [SerializeField]
		private GameObject BonusChanceByMovieAds;

        /// <summary>
        /// 被弾チャンス広告視聴による発生メニュー：解除時のアニメーション表示オブジェクト
        /// </summary>
        [SerializeField]
        private GameObject BonusChanceByMovieAdsAnimationObject;
        
        /// <summary>
        /// 被弾チャンスの兵器素材バナー画像
        /// </summary>
        [SerializeField]
		private Image BannerStrengthenItem;

        /// <summary>
        /// 被弾チャンスの救援物資バナー画像
        /// </summary>
        [SerializeField]
		private Image BannerReliefSupply;

		/// <summary>
		/// 被弾チャンスメッセージ
		/// </summary>
		[SerializeField]
		private Text BonusChanceByMovieAdsMessage;

        /// <summary>
        /// 被弾チャンス発生時の動画再生ボタン
        /// </summary>
        [SerializeField]
		private Button BonusChanceShowMovieButton;

        /// <summary>
        /// 被弾チャンス発生時のワクチン消費による購入ボタン
        /// </summary>
        [SerializeField]
		private Button BonusChanceUseVaccineButton;

        /// <summary>
        /// 被弾チャンス発生時の閉じるボタン
        /// </summary>
        [SerializeField]
		private Button BonusChanceCloseButton;

        /// <summary>
        /// マルチミッションの場合はスタミナ消費増加のルートノード.
        /// </summary>
        [SerializeField]
		private GameObject PlayMissionMultiStamina;

        /// <summary>
        /// マルチミッションの場合に表示する１倍消費用ボタン.
        /// </summary>
        [SerializeField]
		private Button PlayMissionSingleStaminaButton;

        /// <summary>
        /// マルチミッションの場合に表示する１倍消費用ボタンに表示する消費数表示.
        /// </summary>
        [SerializeField]
		private Text PlayMissionSingleStaminaText;

        /// <summary>
        /// マルチミッションの場合に表示する２倍消費用ボタン.
        /// </summary>
        [SerializeField]
		private Button PlayMissionDoubleStaminaButton;

        /// <summary>
        /// マルチミッションの場合に表示する２倍消費用ボタンに表示する消費数表示.
        /// </summary>
        [SerializeField]
		private Text PlayMissionDoubleStaminaText;

        /// <summary>
        /// マルチミッションの場合に表示する３倍消費用ボタン.
        /// </summary>
        [SerializeField]
		private Button PlayMissionTripleStaminaButton;

        /// <summary>
        /// 動画視聴ボタン.
        /// </summary>
        [SerializeField]
		private Button PlayMissionViewMovieButton;

        /// <summary>
        /// マルチミッションの場合に表示する３倍消費用ボタンに表示する消費数表示.
        /// </summary>
        [SerializeField]
		private Text PlayMissionTripleStaminaText;

        /// <summary>
        /// マルチミッションの場合に表示する閉じるボタン.
        /// </summary>
        [SerializeField]
		private Button PlayMissionCloseButton;

        [SerializeField]
		private GameObject LimitedLoginBonus;

        [SerializeField]
		private Text LimitedLoginBonusName;

        [SerializeField]
		private Text LimitedLoginBonusMessage;

        [SerializeField]
		private Text LimitedLoginBonusEndDate;

        [SerializeField]
		private GameObject LimitedLoginBonusNodeRoot;

        [SerializeField]
		private Button LimitedLoginBonusCloseButton;

        [SerializeField]
		private GameObject LimitedLoginBonusGetAnimation;

        [SerializeField]
		private GameObject FeaturedLimitedLoginBonusNode;

        [SerializeField]
		private Text FeaturedLimitedLoginBonusDay;

        [SerializeField]
		private GameObject GetLimitedLoginBonus;

        [SerializeField]
		private Text GetLimitedLoginBonusMessageTop;

        [SerializeField]
		private Text GetLimitedLoginBonusMessageBottom;

        [SerializeField]
		private Text GetLimitedLoginBonusItemCount;
		
        [SerializeField]
		private Image GetLimitedLoginBonusSeasonalImage;

        [SerializeField]
		private Image[] GetLimitedLoginBonusIcons;

        [SerializeField]
		private GameObject GetLimitedLoginBonusFilter;

        // おまけボーナスメニュー
        [SerializeField]
		private Button ToLobi;

        [SerializeField]
		private Button ToLobiRec;

        [SerializeField]
		private Toggle LobiRecEnable;

        [SerializeField]
		private Button ToTwitter;

        [SerializeField]
		private Button ToFacebook;

        // コラボメニュー
        [SerializeField]
		private Button ToCaEvent;

        [SerializeField]
		private Button ToCaAvatarShop;

        [SerializeField]
		private Button ToCaHP;

        [SerializeField]
		private Button ToCaTwitter;

        [SerializeField]
		private Button ToCaPixiv;

        [SerializeField]
		private Button ToCaDeinosHP;

        /// <summary>
        /// コマーシャルイベント表示メニュー
        /// </summary>
        [SerializeField]
		private GameObject CommercialEvent;
		
        /// <summary>
        /// コマーシャル武器ショップ表示メニュー
        /// </summary>
        [SerializeField]
		private GameObject CommercialWeaponShop;
		
        /// <summary>
        /// コマーシャルRMCイベント表示メニュー
        /// </summary>
        [SerializeField]
		private GameObject CommercialRMC;
		
        /// <summary>
        /// コマーシャルイベント表示メニューからのイベント遷移デリゲートハンドル
        /// </summary>
        [SerializeField]
		private Button LinkCommercialEventButton;
		
        /// <summary>
        /// コマーシャル武器ショップ表示からの武器ショップ遷移デリゲートハンドル
        /// </summary>
        [SerializeField]
		private Button LinkCommercialWeaponShopButton;
		
        /// <summary>
        /// コマーシャルRMCイベント表示メニューからのRMC遷移デリゲートハンドル
        /// </summary>
        [SerializeField]
		private Button LinkCommercialRMCEventButton;
		
        /// <summary>
        /// コマーシャルイベント表示メニューからの閉じるデリゲートハンドル
        /// </summary>
        [SerializeField]
		private Button CloseCommercialEventButton;
		
        /// <summary>
        /// コマーシャル武器ショップ表示メニューからの閉じるデリゲートハンドル
        /// </summary>
        [SerializeField]
		private Button CloseCommercialWeaponShopButton;
		
        /// <summary>
        /// コマーシャルRMCイベント表示メニューからの閉じるデリゲートハンドル
        /// </summary>
        [SerializeField]
		private Button CloseCommercialRMCEventButton;
		
        /// <summary>
        /// コマーシャルイベント表示スクリプト
        /// </summary>
        [SerializeField]
		private CommercialEventInfo CommercialEventScript;
		
        /// <summary>
        /// コマーシャル武器ショップ表示スクリプト
        /// </summary>
        [SerializeField]
		private CommercialWeaponShopInfo CommercialWeaponShopScript;
		
        /// <summary>
        /// コマーシャルRMCイベント表示スクリプト
        /// </summary>
        [SerializeField]
		private CommercialRMCInfo CommercialRMCScript;
		
        /// <summary>
        /// コマーシャルイベントを今日は表示しないトグルスイッチ
        /// </summary>
        [SerializeField]
		private Toggle NotDisplayCommercialEventToday;
		
        /// <summary>
        /// コマーシャル武器ショップを今日は表示しないトグルスイッチ
        /// </summary>
        [SerializeField]
		private Toggle NotDisplayCommercialWeaponShopToday;
		
        /// <summary>
        /// コマーシャルRMCイベントを今日は表示しないトグルスイッチ
        /// </summary>
        [SerializeField]
		private Toggle NotDisplayCommercialRMCEventToday;

        /// <summary>
        /// チュートリアルのルート.
        /// </summary>
        [SerializeField]
		private GameObject TutorialRoot;

        /// <summary>
        /// チュートリアルを表示するフィルタ.
        /// </summary>
        [SerializeField]
		private Button[] TutorialFilters;

#region 相棒入れ替えからの武器入れ替えによる装備武器枠外観整合性用

        /// <summary>
        ///RecoverClassMissionCountが通信に失敗した際に実行するハンドラ.
        /// </summary>
        /// <param name="e">通信エラー例外.</param>
        private delegate void RecoverClassMissionCountErrorHandler(Exception e);

#endregion
        #region プライベートメンバ変数

        /// <summary>
        /// 実行中のクラスミッションID
        /// </summary>
        private string NowClassMissionId;

        /// <summary>
        /// ランキング閲覧対象のID.
        /// </summary>
        private string RankingTargetId;

        /// <summary>
        /// ランキング表示開始位置を何処にするか.
        /// </summary>
        private int RankingStartIndex = 0;

        /// <summary>
        /// フレンドか兵団か.
        /// </summary>
        private gv.RankingTypes RankingType;

        /// <summary>
        /// フィルタリングの種類.
        /// </summary>
        private gv.FilterTypes FilterType;

        /// <summary>
        /// プレイヤーID・端末IDをキーにした存在するすべてのランキングの情報を辞書化したもの.
        /// 取得し直しが発生したときにはすべてnewされる
        /// </summary>
        private Dictionary<string, GetRankingDataResponse> RankingResponses;

        /// <summary>
        /// ガチャを引くための型指定
        /// </summary>
        private gv.WeaponShopType ExecuteWeaponShopType;

        /// <summary>
        /// 兵器素材一個分で強化する際に動画を見た時はtrue(リセットしない、ことで連続で兵器素材ガチャ使用時の広告視聴不問のアクセスが可能)
        /// </summary>
        private bool IsViewMovieAdsByStrengthenWeapon;

        /// <summary>
        /// 被弾チャンスモードで兵器素材交換モードに変更する場合にtrue.
        /// </summary>
        private bool IsChangeExchangeStrengthenItemByBonusChance = false;

        /// <summary>
        /// 被弾チャンスモードで低下したワクチン購入数に変更する場合にtrue.
        /// </summary>
        private bool IsChangeBuyVaccineByBonusChance = false;

        /// <summary>
        /// 被弾チャンスモードが「すでにアニメーション表示済みかどうか」を判定するフラグ.
        /// </summary>
        private bool IsAlreadyShowBonusChanceNow = false;
#endregion

        #region 開始と画面遷移 (Start and the methods that the handlers of MainMenu.Handlers.cs call)

        /// <summary>
        /// Menus pushed under the active one, the latest on top; CommonReturn goes back to it.
        /// </summary>
        private readonly Stack<GameObject> MenuStack = new Stack<GameObject>();

        /// <summary>
        /// The mission that the start buttons play. The mission list that sets it is not among these scripts.
        /// </summary>
        private string SelectedMissionId;

        /// <summary>
        /// The players that a "specify" start looks for: set by partner selection, the friends by default.
        /// </summary>
        private long[] SpecifiedUserIds;

        /// <summary>
        /// The mission's connection: it stays open through the mission (an unreferenced one would disconnect
        /// when collected), is kept by the scene coordinator (released if that is destroyed) and is let go
        /// when the next mission starts.
        /// </summary>
        private static SharedMasterServerConnection MissionConnection;

        /// <summary>
        /// The scene that startMission loads through SceneCoordinator once the connection reports
        /// Connected and the room call returns true.
        /// </summary>
        private const string Game_Main_Scene = "GameMain";
        /// <summary>
        /// Placement id handed to Advertisement.Show when the bonus chance movie button is clicked.
        /// It has to name a placement that the ad service is configured with.
        /// </summary>
        private const string Movie_Ads_Placement_Id = "rewardedVideo";

        /// <summary>
        /// Subscribes each handler of MainMenu.Handlers.cs to its control (the README lists those left unwired).
        /// </summary>
        private void Start()
        {
            // Every menu and popup starts hidden. This loop must run before changeActiveMenu
            // below, or it would switch Menu_Mypage off again right after it was shown.
            foreach (GameObject view in Menus.Concat(Popups))
            {
                view.SetActive(false);
            }
            // ActivePopup is an inspector reference and must be assigned, because this line and
            // showPopupWindow call SetActive on it before any popup has been shown through code.
            ActivePopup.SetActive(false);
            BonusChanceByMovieAds.SetActive(false);
            // The collabo event button starts hidden whatever state the scene saved it in. Start
            // does not show it itself.
            ToCaEvent.gameObject.SetActive(false);
            // Besides showing Menu_Mypage, changeActiveMenu empties MenuStack and clears
            // IsBuyWeapon, so the first screen has nothing for CommonReturn to go back to.
            changeActiveMenu(Menu_Mypage, null);
            // Shows the mission menu's bonus chance button unless the MenuMission movie ad is
            // already recorded as achieved. The button's visibility only changes when this method
            // runs; nothing watches it.
            changeMenuAfterBonusChance();
            // g is read once here and captured by the polled lambdas below, which read its members
            // again on every frame.
            gv g = UniqueComponent<gv>.Instance;

            // Navigation
            click(CommonReturn, _ => returnActiveMenu());
            // Do runs onBeforeShowMainMenu before the subscriber, so that work is done by the time
            // changeActiveMenu switches to Menu_Mypage. Like the other top tabs, this click clears
            // the return stack.
            Mypage.OnClickAsObservable().Do(onBeforeShowMainMenu).Subscribe(_ => changeActiveMenu(Menu_Mypage, null)).AddTo(this);
            // This is the reverse order from Mypage: the menu switches inside Do, and
            // onResetMenuMissionBonusChanceButton then runs with Menu_Mission already active.
            Mission.OnClickAsObservable().Do(_ => changeActiveMenu(Menu_Mission, null)).Subscribe(onResetMenuMissionBonusChanceButton).AddTo(this);
            click(Shop, _ => changeActiveMenu(Menu_Shop, null));
            click(Other, _ => changeActiveMenu(Menu_Other, null));
            // Collabo is pushed rather than changed to, so CommonReturn leads back to the menu it
            // was opened from.
            click(CollaboButton, _ => pushActiveMenu(Menu_Collaboration_Ca, null));
            // These four close buttons share onClose. Adding a button to this array is enough to
            // wire it the same way.
            foreach (Button close in new[] { GachaDetailCloseButton, WeaponSlotResetCloseButton, PlayMissionCloseButton, GachaNoButton })
            {
                click(close, onClose);
            }

            // Class mission, story history
            click(ClassMissionButton, onBeforeShowClassMission);
            // onClassDown receives the interval's tick count once a second for as long as this
            // component lives, whichever menu is open. showClassMission also calls it with 0, so
            // the class mission menu is filled at once instead of up to a second later.
            Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(onClassDown).AddTo(this);
            click(ClassMissionClassUpButton, onClickMenuMissionClassUp);
            click(StoryHistoryButton, onAchieveStoryMission);

            // Badges
            this.ObserveEveryValueChanged(_ => g.LineMessageCount).Subscribe(onLineMessageCountChanged).AddTo(this);
            // ObserveEveryValueChanged polls once per frame, emits the first value, and after that
            // emits only when the value changes. Here it watches the gift list's Count, so
            // replacing one gift with another while the count stays at 4 emits nothing.
            this.ObserveEveryValueChanged(_ => g.UserGiftList.Count).Subscribe(onNewGiftCountChanged).AddTo(this);
            // As with gifts, the handler hears only about a change in the number of held requests,
            // for example 2 to 3, not about which requests they are.
            this.ObserveEveryValueChanged(_ => g.HoldOtherRequestFriends.Count).Subscribe(onFriendHoldOtherRequestCountChanged).AddTo(this);
            // Counts the accepted friends whose ReliefState is anything but Sent, walking the
            // whole list on every frame. Example: three friends, one Sent and two in other states,
            // give 2. Once one of the two becomes Sent the count drops to 1 and the handler fires.
            this.ObserveEveryValueChanged(_ => g.AcceptedFriends.Count(f => f.ReliefState != gv.Friend.ReliefStateType.Sent))
                .Subscribe(onFriendReliefSendOrReceiveCountChanged).AddTo(this);

            // Bonus chance
            BonusChanceOnMissionMenuButton.OnClickAsObservable().Where(canAchieveBonusChance)
                .SelectMany(onClickMenuMissionBonusChance).Subscribe(onSuccessBonusChance).AddTo(this);

            // Mission start, partners, rankings, trophies
            click(MissionSingleStartButton, onClickMissionSingleStart);
            click(MissionMultiSpecifyStartButton, onClickMissionMultiSpecify);
            click(MissionMultiAnyoneStartButton, onClickMissionMultiAnyone);
            click(MissionSingleStartButtonForStory, onClickMissionSingle);
            click(MissionMultiStartButtonForStory, onClickMissionCoop);
            click(MissionPartnarSelectFriend, onClickFriend);
            click(MissionPartnarSelectTeam, onClickTeam);
            click(MissionRankingButton, onClickMenuMissionRanking);
            click(RankingMissionRankingButton, onClickRegularMissionRanking);
            click(EventRankingButton, onClickEventRanking);
            // Unlike EventRankingButton above, EventRanking first pushes Menu_Ranking, so the
            // ranking is shown in that menu and CommonReturn goes back to the event screen.
            EventRanking.OnClickAsObservable().Do(_ => pushActiveMenu(Menu_Ranking, null)).Subscribe(onClickEventRanking).AddTo(this);
            click(TrophyRankingButton, onClickTrophyRanking);
            // onBeforeShowMenuTrophy runs before the request. If getTrophyInfo fails, catchError
            // shows the message, onShowMenuTrophy is not called for that click, and the button
            // still works on the next click.
            TrophyButton.OnClickAsObservable().Do(onBeforeShowMenuTrophy)
                .SelectMany(x => catchError(getTrophyInfo(x))).Subscribe(onShowMenuTrophy).AddTo(this);
            // Both reward buttons open the same ranking reward menu and then refresh it.
            // pushActiveMenu ignores a push of the menu that is already active, so clicking while
            // already on it only refreshes.
            foreach (Button reward in new[] { EventToRankingRewardButton, EventRankingReward })
            {
                reward.OnClickAsObservable().Do(_ => pushActiveMenu(Menu_Mission_Event_Ranking_Reward, null))
                    .Subscribe(onRefreshEventRankingMenu).AddTo(this);
            }

            // Other menu
            click(Community, onClickMenuOtherCommunity);
            click(Help, onClickMenuOtherHelp);
            click(PrivacyPolicy, onClickMenuOtherPrivacyPolicy);
            click(Inquiry, onClickMenuOtherInquiry);
            click(Credit, onClickMenuOtherCredit);
            click(Everyplay, onClickEveryplay);
            click(ToLobi, onClickLobi);
            click(ToLobiRec, onClickLobiRec);
            // The toggle is set from the stored setting before the subscription. UniRx's
            // OnValueChangedAsObservable also sends the current isOn when subscribed, so
            // onChangeLobiRecEnable runs once at Start with g.IsEnableRecord and again on each
            // later change by the user.
            LobiRecEnable.isOn = g.IsEnableRecord;
            LobiRecEnable.OnValueChangedAsObservable().Subscribe(onChangeLobiRecEnable).AddTo(this);
            click(ToTwitter, onClickTwitter);
            click(ToFacebook, onClickFacebook);

            // Transfer, invite and code
            click(Transfer, onClickMenuOtherTransfer);
            // TransferOk is interactable only while isNotEmptyTransferPassword returns true for
            // the current text. The InputField observable sends the current text on subscribe, so
            // the button's state is correct from the start.
            Password.OnValueChangedAsObservable().Select(isNotEmptyTransferPassword).SubscribeToInteractable(TransferOk).AddTo(this);
            click(TransferOk, onClickMenuOtherTransferConfirm);
            click(ConfirmTransferOk, onClickMenuOtherTransferCancel);
            click(InviteAndCodeButton, onClickMenuOtherInviteAndCode);
            click(InviteFriendButton, onClickMenuOtherInviteAndCodeFriendInvite);
            click(InputCodeButton, onClickMenuOtherInviteAndCodeInputCode);
            click(InviteLINEButton, onClickLineSendButton);
            click(SendCodeButton, onClickCodeConfirm);

            // Collabo event
            this.ObserveEveryValueChanged(_ => g.EventList).Select(searchCollaboEvent).Subscribe(onChangeCollaboEventFinish).AddTo(this);
            click(ToCaEvent, onClickToCaEventBanner);
            click(ToCaAvatarShop, onClickAvatarShopButton);
            click(ToCaHP, onClickCaHp);
            click(ToCaTwitter, onClickCaTwitter);
            click(ToCaPixiv, onClickCaPixiv);
            click(ToCaDeinosHP, onClickLandalioHp);

            // Avatars
            this.ObserveEveryValueChanged(_ => isEnableToChangeAvatarList(g.PossessionAvatarList)).SubscribeToInteractable(ChangeAvatar).AddTo(this);
            // onBeforeChangePlayerAvatar runs in Do before the subscriber
            // onChangeMenuMypageChangePlayerAvatar.
            ChangeAvatar.OnClickAsObservable().Do(onBeforeChangePlayerAvatar).Subscribe(onChangeMenuMypageChangePlayerAvatar).AddTo(this);
            // A null selection emits nothing, so the texts and the button below keep the values of
            // the last avatar chosen.
            IObservable<AvatarNode> selected = AvatarSelectMenu.SelectNode.Where(node => node != null);
            // This line and the next two copy the selected node's name, brand and skill text into
            // the equip panel as each selection arrives. Each of them is its own subscription to
            // SelectNode.
            selected.Select(getAvatarName).SubscribeToText(EquipAvatarText).AddTo(this);
            selected.Select(getCompanyName).SubscribeToText(EquipAvatarBrandText).AddTo(this);
            selected.Select(getAvatarType).SubscribeToText(EquipAvatarSkillText).AddTo(this);
            // EquippedChange is interactable only while enableChangeAvatar returns true for the
            // selected node.
            selected.Select(enableChangeAvatar).SubscribeToInteractable(EquippedChange).AddTo(this);
            // The label is looked up once, including inactive children, and the first Text found
            // is used. With no Text under the button, the label binding is skipped and the button
            // still works.
            Text equippedChangeLabel = EquippedChange.GetComponentsInChildren<Text>(true).FirstOrDefault();
            if (equippedChangeLabel != null)
            {
                // Two steps: isEquippedAvatar turns the node into a flag, and
                // equipAvatarButtonText turns that flag into the label's string.
                selected.Select(isEquippedAvatar).Select(equipAvatarButtonText).SubscribeToText(equippedChangeLabel).AddTo(this);
            }
            // The avatar is read by getSelectedAvatar at the moment of the click, not taken from
            // the SelectNode stream.
            EquippedChange.OnClickAsObservable().Select(getSelectedAvatar).Subscribe(onEquipAvatar).AddTo(this);

            // Friends
            FriendListButton.OnClickAsObservable().Do(onBeforeShowMenuFriendList)
                .SelectMany(x => catchError(onChangeMenuFriendList(x))).Subscribe(onShowMenuFriendList).AddTo(this);
            click(WaitAcceptButton, onClickFriendListWaitAccept);
            click(HoldOtherRequestButton, onClickFriendListHoldOtherRequest);
            click(SendReliefAllButton, onClickSendReliefAll);

            // Weapons and shops
            click(FilterWeaponButton, filteringWeaponSelectMenu);
            // onBeforeBuySlot runs before onBuyWeaponOrTicket on each yes click. GachaNoButton is
            // instead one of the close buttons wired above.
            GachaYesButton.OnClickAsObservable().Do(onBeforeBuySlot).Subscribe(onBuyWeaponOrTicket).AddTo(this);
            click(WeaponShopButton, onClickSlotGachaHorizontal);
            click(AvatarShopButton, onClickAvatarGachaHorizontal);
            click(ZCoinShopButton, onClickZCoinShop);
            click(VaccineShopButton, onClickVaccineShop);
            click(SCTShopButton, onClickSCTShop);
            click(TicketGachaButton, onClickTicketGachaHorizontal);
        }

        /// <summary>
        /// Subscribes a click handler and ties it to this component with AddTo, so the subscription
        /// is disposed when the GameObject is destroyed. Used for each control that needs no
        /// operator chain before its handler.
        /// </summary>
        private void click(Button button, Action<Unit> handler)
        {
            button.OnClickAsObservable().Subscribe(handler).AddTo(this);
        }

        /// <summary>
        /// A failed call shows the error and ends quietly, so that its button keeps working.
        /// </summary>
        private static IObservable<T> catchError<T>(IObservable<T> call)
        {
            // CatchIgnore calls showError and then swaps the error for an empty sequence. A
            // SelectMany caller therefore receives neither a value nor an error, and its outer
            // subscription stays alive.
            return call.CatchIgnore((Exception e) => showError());
        }

        /// <summary>
        /// Shows the generic failure message. It is static so that catchError, which is static too,
        /// can call it.
        /// </summary>
        private static void showError()
        {
            // The loading indicator is hidden first, so a failure does not leave it showing next
            // to the message box.
            UniqueComponent<NowLoading>.Instance.hide();
            UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_181@", null);
        }

        // --- Navigation: the objects of Menus and Popups are found by name.

        private void changeActiveMenu(string menuName, Action onShown)
        {
            // Switches to a top-level menu. Clearing MenuStack means CommonReturn does nothing
            // until a menu is pushed again. IsBuyWeapon is reset so that buy mode set by
            // openBuyWeapon does not survive a tab change.
            MenuStack.Clear();
            WeaponSelectMenu.IsBuyWeapon = false;
            showMenu(menuName, onShown);
        }

        /// <summary>
        /// Opens the menu over the active one (kept to return to); the active menu itself is not pushed again.
        /// </summary>
        private void pushActiveMenu(string menuName, Action onShown)
        {
            // Pushing the menu that is already shown returns early: nothing is pushed and onShown
            // is not called, so the stack never receives the active menu a second time. Example:
            // two clicks on EventRanking leave the event menu on the stack once, under
            // Menu_Ranking.
            if (ActiveMenu != null && ActiveMenu.name == menuName)
            {
                return;
            }
            // ActiveMenu is null only before the first menu is shown. A push at that point shows
            // the menu with nothing under it to return to.
            if (ActiveMenu != null)
            {
                MenuStack.Push(ActiveMenu);
            }
            showMenu(menuName, onShown);
        }

        private void returnActiveMenu()
        {
            // With an empty stack, as right after changeActiveMenu, CommonReturn does nothing.
            // ActiveMenu is set here, because every stacked entry was pushed while some menu was
            // active.
            if (MenuStack.Count > 0)
            {
                // Leaving the buy weapon menu undoes the IsBuyWeapon flag that openBuyWeapon set.
                if (ActiveMenu.name == Menu_Shop_Buy_Weapon)
                {
                    WeaponSelectMenu.IsBuyWeapon = false;
                }
                ActiveMenu.SetActive(false);
                // The restored menu is shown as it was left. No onShown runs for it, so its
                // contents are not refreshed.
                ActiveMenu = MenuStack.Pop();
                ActiveMenu.SetActive(true);
            }
        }

        private void showMenu(string menuName, Action onShown)
        {
            // Only the current menu is hidden here. Stacked menus were hidden when they were
            // covered, so at most one menu is active at a time.
            if (ActiveMenu != null)
            {
                ActiveMenu.SetActive(false);
            }
            // First throws InvalidOperationException when no object in Menus has this name. At
            // that point the previous menu has already been hidden.
            ActiveMenu = Menus.First(menu => menu.name == menuName);
            ActiveMenu.SetActive(true);
            // onShown runs after the menu is active, so it works on objects that are already
            // enabled.
            if (onShown != null)
            {
                onShown();
            }
        }

        private void showPopupWindow(string popupName)
        {
            // Hiding the previous popup first keeps a single popup open. Popups are not tracked in
            // MenuStack, so CommonReturn does not close them.
            ActivePopup.SetActive(false);
            // As in showMenu, a name that no object in Popups has makes First throw.
            ActivePopup = Popups.First(popup => popup.name == popupName);
            ActivePopup.SetActive(true);
        }

        private void closePopupWindow()
        {
            // The reference is kept, so the next showPopupWindow hides this popup again, which
            // does no harm.
            ActivePopup.SetActive(false);
        }

        // --- Class mission and story

        private void showClassMission()
        {
            // The menu is pushed before the icons are set, so the class mission menu is already
            // active when onClassDown(0) fills it in.
            pushActiveMenu(Menu_Mission_Class_Mission, null);
            for (int i = 0; i < ClassMissionIcons.Length; i++)
            {
                // Only the icon whose index equals the numeric value of the user's class is shown.
                // Example: a class with value 2 shows ClassMissionIcons[2] and hides the rest; a
                // value past the end of the array shows no icon.
                ClassMissionIcons[i].SetActive(i == (int)UniqueComponent<gv>.Instance.user.Class);
            }
            // 0 takes the place of the interval's tick count, so the display is filled now rather
            // than at the next one-second tick.
            onClassDown(0);
        }

        private void showMenuMissionClassUpMissionDetail()
        {
            // Pushed rather than changed to, so CommonReturn leads back to the menu this was
            // opened from.
            pushActiveMenu(Menu_Mission_Detail, null);
        }

        private void showMissionStoryHistory()
        {
            pushActiveMenu(Menu_Mission_Story_History, null);
        }

        // --- Badges

        private void onGiftChange(int count)
        {
            // The badge shows for any count above zero, and the text is written even when the
            // count is zero and the badge is hidden. Example: 3 gifts show the badge reading "3".
            GiftBadge.SetActive(count > 0);
            GiftBadgeText.text = count.ToString();
        }

        private void onFriendHoldOtherRequestChange(int count)
        {
            BadgeMenuFriendList.SetActive(count > 0);
        }

        private void onFriendReliefSendOrReceiveChange(int count)
        {
            BadgeMenuMypageFriend.SetActive(count > 0);
        }

        // --- Bonus chance by movie ad

        /// <summary>
        /// Shows the bonus chance popup. Its movie button plays an ad: a finished ad marks the bonus achieved
        /// in gv and emits. Its close button closes it with no bonus.
        /// </summary>
        private IObservable<Unit> showBonusChanceByMovieAdsPopupAsObservable(gv.MovieAdsType type)
        {
            // Observable.Create is cold: each subscription opens the popup again and wires its own
            // button handlers into buttons, and buttons is also what disposing that subscription
            // releases. The sequence emits at most one Unit, only for a finished ad, and then
            // completes.
            return System.Reactive.Linq.Observable.Create<Unit>(observer =>
            {
                BonusChanceByMovieAds.SetActive(true);
                var buttons = new CompositeDisposable();
                Action<bool> close = achieved =>
                {
                    // The button subscriptions are disposed first, so a second button click cannot
                    // run close again or call the observer after OnCompleted.
                    buttons.Dispose();
                    BonusChanceByMovieAds.SetActive(false);
                    // Only ShowResult.Finished counts. A skipped or failed ad closes the popup the
                    // same way the close button does, with nothing recorded and no value sent.
                    if (achieved)
                    {
                        // The achievement is stored in gv before OnNext, so subscribers already
                        // find it recorded when they run.
                        UniqueComponent<gv>.Instance.AchievedMovieAds.Add(type);
                        observer.OnNext(Unit.Default);
                    }
                    observer.OnCompleted();
                };
                // Each click starts the ad. The result arrives later through resultCallback, which
                // decides between a bonus and a plain close.
                BonusChanceShowMovieButton.OnClickAsObservable().Subscribe(_ => Advertisement.Show(Movie_Ads_Placement_Id,
                    new ShowOptions { resultCallback = result => close(result == ShowResult.Finished) })).AddTo(buttons);
                BonusChanceCloseButton.OnClickAsObservable().Subscribe(_ => close(false)).AddTo(buttons);
                return buttons;
            });
        }

        private void changeMenuAfterBonusChance()
        {
            // Visible until the MenuMission movie ad is recorded as achieved. Start calls this
            // once, and the button changes only when this method runs again.
            BonusChanceOnMissionMenuButton.gameObject.SetActive(
                !UniqueComponent<gv>.Instance.isAchievedMovieAdsStatus(gv.MovieAdsType.MenuMission));
        }

        // --- Rankings and trophies

        private void onChangeRankingType(gv.RankingTypes type)
        {
            // The type is stored before the request, so the response is filed and shown under it.
            RankingType = type;
            // The empty OnNext is enough because the rows are rebuilt inside the Select. On an
            // error only the message shows, and the previous rows stay.
            getRankingDataAndUpdateRankingAsObservable().Subscribe(_ => { }, e => showError()).AddTo(this);
        }

        private IObservable<Unit> getRankingDataAndUpdateRankingAsObservable()
        {
            // The lambda reads RankingType, FilterType and RankingTargetId at the time
            // ProcessWaiting invokes it.
            return EtcHelper.ProcessWaiting(() => WebAPI.getRankingData(RankingType, FilterType, RankingTargetId))
                .Select(response =>
                {
                    // The whole dictionary is replaced by one entry keyed by the type's ToString,
                    // which is the enum member's name. Responses for other types are dropped, so
                    // updateRankingNodes can find only this one.
                    RankingResponses = new Dictionary<string, GetRankingDataResponse> { { RankingType.ToString(), response } };
                    updateRankingNodes(false);
                    return Unit.Default;
                });
        }

        /// <summary>
        /// One row per ranked player of the current type, from RankingStartIndex. The result window that would
        /// pass true is not among these scripts, so the flag changes nothing.
        /// </summary>
        private void updateRankingNodes(bool isAfterResult)
        {
            // Old rows are removed first, so a missing response leaves the list empty rather than
            // showing stale rows.
            EtcHelper.destroyAllChildsForNodeRoot(RankingMemberNodeRoot);
            GetRankingDataResponse response;
            if (RankingResponses != null && RankingResponses.TryGetValue(RankingType.ToString(), out response))
            {
                // Skip starts at RankingStartIndex. With 50 entries and an index of 10, rows are
                // made for entries 11 through 50. An index at or past the count gives no rows, and
                // a negative one skips nothing.
                foreach (GetRankingDataResponse.RankingParam rank in response.Ranking.Skip(RankingStartIndex))
                {
                    // Each row is named by the user id and labelled with rank, name and score
                    // separated by spaces, for example "3 Ace 1520".
                    EtcHelper.addNode(RankingMemberNodeRoot, rank.UserId.ToString(), string.Format("{0} {1} {2}", rank.Rank, rank.UserName, rank.Score));
                }
            }
        }

        private void showTrophy()
        {
            // The menu is pushed first and then rebuilt from gv.TrophyAchievedData as it currently
            // stands; nothing is fetched here.
            pushActiveMenu(Menu_Ranking_Trophy, null);
            EtcHelper.destroyAllChildsForNodeRoot(TrophyNodeRoot);
            foreach (GetTrophyInfoResponse.TrophyDataParam trophy in UniqueComponent<gv>.Instance.TrophyAchievedData)
            {
                // A Toggle is added to each new node, and its isOn mirrors IsAchieved.
                EtcHelper.addNode(TrophyNodeRoot, trophy.TrophyId, null).AddComponent<Toggle>().isOn = trophy.IsAchieved;
            }
        }

        // --- Other menu

        private void showMenuOtherCommunity()
        {
            pushActiveMenu(Menu_Community, null);
        }

        private void showMenuOtherHelp()
        {
            // Help opens the shared single scroll window menu, pushed so that CommonReturn leads
            // back.
            pushActiveMenu(Menu_Single_Scroll_Window, null);
        }

        private void showMenuOtherPrivacyPolicy()
        {
            pushActiveMenu(Menu_Other_Privacy_Policy, null);
        }

        /// <summary>
        /// The inquiry form is a page outside the game.
        /// </summary>
        private void showMenuOtherInquiry()
        {
            // No menu changes, so MenuStack and ActiveMenu stay as they were.
            Application.OpenURL(GameConfig.Inquiry_Url);
        }

        private void showMenuOtherCredit()
        {
            pushActiveMenu(Menu_Other_Credit, null);
        }

        private void showEveryplay()
        {
            // Everyplay.Show opens its own view. MenuStack and ActiveMenu are not touched.
            global::Everyplay.Show();
        }

        private void sendLINE()
        {
            // The invite code is percent-encoded before it goes into the share URL at the format's
            // {0}, and a null code becomes an empty string. Example: a code "AB 12" would be
            // inserted as "AB%2012".
            Application.OpenURL(string.Format(GameConfig.Line_Share_Url,
                Uri.EscapeDataString(UniqueComponent<gv>.Instance.user.InviteCode ?? string.Empty)));
        }

        // --- Collabo event

        private void onClickEventBanner(GameEvent gameEvent)
        {
            // A null event is ignored, and no menu opens.
            if (gameEvent != null)
            {
                // The name and description are translated and set before the push, so the event
                // menu appears already filled.
                EventName.text = Translator.get(gameEvent.Name);
                EventDescription.text = Translator.get(gameEvent.Description);
                pushActiveMenu(Menu_Mission_Event, null);
            }
        }

        // --- Friends

        /// <summary>
        /// Shows the friend menu with one row per friend of the list given (the tab's status).
        /// </summary>
        private void changeFriendListMenuStatus(List<gv.Friend> friends, gv.Friend.FriendStatus status)
        {
            // When the friend menu is already active, as after sending relief supplies,
            // pushActiveMenu changes nothing and only the rows below are rebuilt.
            pushActiveMenu(Menu_Mypage_Friend, null);
            EtcHelper.destroyAllChildsForNodeRoot(FriendNodeRoot);
            // The list passed in is filtered again by status, so a caller may pass a wider list.
            // For example, sendReliefSupplies passes the rank-ordered accepted friends and keeps
            // only those with status Friend, in that order.
            foreach (gv.Friend friend in friends.Where(f => f.Status == status))
            {
                EtcHelper.addNode(FriendNodeRoot, friend.UserInfo.Id.ToString(), friend.UserInfo.UserName);
            }
        }

        private void sendReliefSupplies(long[] userIds)
        {
            // On success, each friend record in the response is written back to gv before the list
            // is rebuilt, so the rows reflect the updated data. On an error only the message
            // shows.
            EtcHelper.ProcessWaiting(() => WebAPI.sendReliefSupplies(userIds))
                .Subscribe(response =>
                    {
                        foreach (CompleteRewardCodeResponse.FriendDataParam friend in response.FriendData)
                        {
                            UniqueComponent<gv>.Instance.setFriendInfo(friend);
                        }
                        changeFriendListMenuStatus(UniqueComponent<gv>.Instance.RankOrderAcceptedFriends, gv.Friend.FriendStatus.Friend);
                    },
                    e => showError())
                .AddTo(this);
        }

        // --- Weapons and shops

        private void filteringWeaponSlotReset(List<gv.UserWeapon> weapons)
        {
            filteringUserWeapon(weapons, -1, true, false);
        }

        /// <summary>
        /// Lists the weapons given in the weapon select menu. The selection, owner and buy flags belong to
        /// the weapon nodes' own view, which is not among these scripts.
        /// </summary>
        private void filteringUserWeapon(List<gv.UserWeapon> weapons, int selectIndex, bool isMyUserWeapon, bool isBuyWeapon)
        {
            EtcHelper.destroyAllChildsForNodeRoot(WeaponSelectMenu.gameObject);
            // The list is rebuilt on every call: one node per weapon, named and labelled by its
            // WeaponId, in the order given. A weapon listed twice gives two rows.
            foreach (gv.UserWeapon weapon in weapons)
            {
                EtcHelper.addNode(WeaponSelectMenu.gameObject, weapon.WeaponId, weapon.WeaponId);
            }
        }

        private void openBuyWeapon()
        {
            // Any open popup is closed, then buy mode is set before the push, so IsBuyWeapon is
            // already true when the menu becomes active. returnActiveMenu and changeActiveMenu
            // both clear it again.
            closePopupWindow();
            WeaponSelectMenu.IsBuyWeapon = true;
            pushActiveMenu(Menu_Shop_Buy_Weapon, null);
            // The loading indicator is hidden last, once the buy menu is up.
            UniqueComponent<NowLoading>.Instance.hide();
        }

        private void showShopWeapon()
        {
            // The shop type is recorded before the menu opens. It stays set until the ticket shop
            // records its own type, and returning from the menu does not reset it.
            ExecuteWeaponShopType = gv.WeaponShopType.Weapon;
            pushActiveMenu(Menu_Shop_Weapon, null);
        }

        private void showShopWeaponSelectTicket()
        {
            // Same as showShopWeapon, but records the ticket shop type.
            ExecuteWeaponShopType = gv.WeaponShopType.Ticket;
            pushActiveMenu(Menu_Shop_Weapon_Select_Ticket, null);
        }

        private void showAvatarShop()
        {
            pushActiveMenu(Menu_Shop_Avatar, null);
            // createAvatarList returns an observable. The empty Subscribe starts it, and AddTo
            // stops it if this component is destroyed first.
            DisplayAvatarListMenu.createAvatarList(UniqueComponent<gv>.Instance.PossessionAvatarList).Subscribe().AddTo(this);
        }

        private void showZCoinShop()
        {
            pushActiveMenu(Menu_Shop_ZCoin, null);
        }

        private void showVaccineShop()
        {
            pushActiveMenu(Menu_Shop_Vaccine, null);
        }

        private void showSCTShop()
        {
            pushActiveMenu(Menu_Shop_Specified_Commercial_Transaction, null);
        }

        // --- Mission start and matchmaking

        private void showMenuMissionSelectPartnerFriend(bool isReselect)
        {
            showPartners(Popup_Mission_Friend_Select, GameRoomQuery.getUsersFriendIds());
        }

        private void showMenuMissionSelectPartnerTeam(bool isReselect)
        {
            showPartners(Popup_Mission_Team_Partner_Select, GameRoomQuery.getUsersTeamMemberIds());
        }

        private void showPartners(string popupName, long[] userIds)
        {
            // The listed ids become SpecifiedUserIds, so a later specify start looks for rooms
            // created by exactly the players last listed here, whether friends or team.
            SpecifiedUserIds = userIds;
            EtcHelper.destroyAllChildsForNodeRoot(PartnerNodeRoot);
            // An empty id array gives an empty list, and the popup still opens.
            foreach (long userId in userIds)
            {
                EtcHelper.addNode(PartnerNodeRoot, userId.ToString(), userId.ToString());
            }
            showPopupWindow(popupName);
        }

        private void startSelectedMission()
        {
            // The choice comes from GameSettings: either single play or the open multi search. The
            // specify flow is not reached from here.
            if (GameSettings.IsChoosePlayingStorySingle)
            {
                onClickMissionSingle();
            }
            else
            {
                onClickMissionMultiAnyone();
            }
        }

        /// <summary>
        /// Single play: an offline connection and a room of its own.
        /// </summary>
        private void onClickMissionSingle()
        {
            // Offline mode is reserved before startMission creates the connection. The room is
            // created in the single game lobby with a null name, which lets Photon choose one.
            SharedMasterServerConnection.reserveOfflineMode();
            startMission(() => PhotonNetwork.CreateRoom(null, missionRoomOptions(false), GameRoomQuery.SingleGameLobby));
        }

        /// <summary>
        /// Joins an invited room of the mission created by one of the specified players, else creates one.
        /// </summary>
        private void onClickMissionMultiSpecify()
        {
            // With no partners chosen yet, the friends are used. Because of the ||, CreateRoom
            // runs only when there are no ids or JoinRandomRoom returns false; a true return goes
            // straight on to the scene change.
            long[] userIds = SpecifiedUserIds ?? GameRoomQuery.getUsersFriendIds();
            // The filter reads: mission is SelectedMissionId AND invited is true AND the creator
            // is one of the ids. Max players 0 puts no limit on the room size searched, and
            // FillRoom fills rooms oldest first. A room created here is marked invited, so other
            // specify searches can find it.
            startMission(() => (userIds.Length > 0 && PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, GameRoomQuery.WorldLobby,
                    missionFilter(true).Append(" AND ").appendRoomCreatorQueryExpression(userIds).ToString()))
                || PhotonNetwork.CreateRoom(null, missionRoomOptions(true), GameRoomQuery.WorldLobby));
        }

        /// <summary>
        /// Joins an open room of the mission for the player's rank, else creates one.
        /// </summary>
        private void onClickMissionMultiAnyone()
        {
            // Anyone rooms carry invited false in both the filter and the created room, so they
            // never match a specify search, and specify rooms never match this one. The rank comes
            // from userRank, the same value written into created rooms.
            startMission(() => PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, GameRoomQuery.WorldLobby,
                    missionFilter(false).Append(" AND ").appendRoomRankQueryExpression(userRank()).ToString())
                || PhotonNetwork.CreateRoom(null, missionRoomOptions(false), GameRoomQuery.WorldLobby));
        }

        private static int userRank()
        {
            // The rank is the numeric value of the user's class. It is written into created rooms
            // and matched by searches, so both sides use the same number.
            return (int)UniqueComponent<gv>.Instance.user.Class;
        }

        private StringBuilder missionFilter(bool invited)
        {
            // A new builder is made on each call, so consecutive starts do not share filter text.
            // The mission expression receives a one-element array holding SelectedMissionId.
            return new StringBuilder().appendRoomMissionQueryExpression(new[] { SelectedMissionId })
                .Append(" AND ").appendRoomInvitedQueryExpression(invited);
        }

        private RoomOptions missionRoomOptions(bool invited)
        {
            // Photon's SQL lobby filters can only match room properties listed for the lobby, so
            // the keys from makeRoomPropsForLobby must cover every property the filters above
            // test.
            return new RoomOptions
            {
                CustomRoomProperties = GameRoomQuery.makeRoomProps(SelectedMissionId, invited, UniqueComponent<gv>.Instance.user.Id, userRank()),
                CustomRoomPropertiesForLobby = GameRoomQuery.makeRoomPropsForLobby()
            };
        }

        /// <summary>
        /// Connects, enters the room, then loads the mission; a failed connection or room call shows the error.
        /// A connection that is not kept as MissionConnection is let go when the menu goes.
        /// </summary>
        private void startMission(Func<bool> enterRoom)
        {
            // Starting a mission first lets go of the previous mission's connection, so at most
            // one connection is kept at a time.
            if (MissionConnection != null)
            {
                MissionConnection.Dispose();
            }
            var connection = new SharedMasterServerConnection();
            // If this menu is destroyed while this connection is not the kept MissionConnection,
            // for example before a room was entered, the connection is disposed along with it.
            this.OnDestroyAsObservable().Where(_ => MissionConnection != connection).Subscribe(_ => connection.Dispose());
            // Every state the connection sends is handled here. Because of the &&, enterRoom is
            // called only for Connected.
            connection.Subscribe(state =>
                {
                    if (state == SharedMasterServerConnection.State.Connected && enterRoom())
                    {
                        // AddTo returns the connection itself, so MissionConnection holds it while
                        // the scene coordinator owns its lifetime across the scene change.
                        MissionConnection = connection.AddTo(SceneCoordinator.Instance);
                        SceneCoordinator.Instance.changeScene(Game_Main_Scene, null);
                    }
                    else
                    {
                        // Any other state, or a room call that returns false, disposes this
                        // connection, makes MissionSingleStartButton interactable again and shows
                        // the error message.
                        connection.Dispose();
                        MissionSingleStartButton.interactable = true;
                        showError();
                    }
                })
                .AddTo(this);
        }
        #endregion
	}

}
