/*
 * Reactive event handlers for the main menu. Each one receives a value pushed by a UniRx stream,
 * usually a Unit, count, response or avatar node, and passes it on to a show, push or change
 * method of this partial class, to a WebAPI call, or to the shared gv singleton. Some handlers
 * come in groups: one shows NowLoading, one returns a WebAPI observable, and one stores the
 * response in gv, hides NowLoading and rebuilds a menu while Clickguard is raised. Server calls
 * that use EtcHelper.ProcessWaiting are tied to this component with AddTo(this). Handlers that
 * return bool, such as canAchieveBonusChance, work as predicates for other streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Davinci;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Renlenia.Helper;
using Davinci.Unity.Utils;

namespace Renlenia
{
	public partial class MainMenu : UniqueComponent<MainMenu>
	{
		private void onBeforeShowClassMission(Unit x)
		{
			showClassMission();
		}

		/// <summary>
		/// Redraws the class-down countdown from gv's ClassDownDate and Now on each call. The count
		/// argument is ignored, so the stream only acts as a tick.
		/// </summary>
		private void onClassDown(long count)
		{
			DateTime targetTime = UniqueComponent<gv>.Instance.user.ClassDownDate;
			TimeSpan diff = targetTime - UniqueComponent<gv>.Instance.Now;
			string timeStr = string.Empty;

			// For class E both the label and the time text are cleared, so the countdown shows
			// only for the other classes.
			ClassMissionClassDownTimeLabelText.gameObject
				.SetActive(UniqueComponent<gv>.Instance.user.Class != gv.UserClass.E);

			// A target time in the past would give negative parts, so it is clamped to 0:00:00.
			if (diff.TotalSeconds >= 0)
			{
				// Days are folded into hours. For example, 1 day 3 h 5 m 9 s gives 3 + 24 = 27,
				// shown as "27:05:09". Minutes and seconds are padded to two digits.
				timeStr = string.Format ("{0}:{1:D2}:{2:D2}", diff.Hours + (diff.Days * 24), diff.Minutes, diff.Seconds);
			}
			else
			{
				timeStr = string.Format ("{0}:{1:D2}:{2:D2}", 0, 0, 0);
			}

			ClassMissionClassDownTimeText.text = 
				(UniqueComponent<gv>.Instance.user.Class != gv.UserClass.E) ? timeStr : string.Empty;
		}

		private void onClickMenuMissionClassUp(Unit x)
		{
			showMenuMissionClassUpMissionDetail();
		}

		private static void onClickMenuCharacterRoulette(Unit x)
		{
			UniqueComponent<NowLoading>.Instance.show();
		}

		private void onAchieveStoryMission(Unit x)
		{
			showMissionStoryHistory();
		}

		/// <summary>
		/// The button is enabled only for a positive count, so zero or a negative count disables
		/// it.
		/// </summary>
		private void onLineMessageCountChanged(int count)
		{
			LineInfoButton.interactable = count > 0;
		}

		private void onNewGiftCountChanged(int count)
		{
			onGiftChange (count);
		}

		private void onFriendHoldOtherRequestCountChanged(int count)
		{
			onFriendHoldOtherRequestChange(count);
		}

		private void onFriendReliefSendOrReceiveCountChanged(int count)
		{
			onFriendReliefSendOrReceiveChange(count);
		}

		private IObservable<Unit> onClickMenuMissionBonusChance(Unit x)
		{
			return showBonusChanceByMovieAdsPopupAsObservable(gv.MovieAdsType.MenuMission);
		}

		/// <summary>
		/// Returns true while the MenuMission movie-ad status is not yet achieved, so the bonus
		/// chance can be offered only once.
		/// </summary>
		private static bool canAchieveBonusChance(Unit x)
		{
			return !UniqueComponent<gv>.Instance.isAchievedMovieAdsStatus(gv.MovieAdsType.MenuMission);
		}

		/// <summary>
		/// Hides the bonus button before changeMenuAfterBonusChance, which
		/// onResetMenuMissionBonusChanceButton also calls, runs.
		/// </summary>
		private void onSuccessBonusChance(Unit x)
		{
			BonusChanceOnMissionMenuButton.gameObject.SetActive(false);

			changeMenuAfterBonusChance();
		}

		private void onClickMenuMissionRanking(Unit x)
		{
			// The ranking menu is pushed first, then switched to the mission ranking type.
			pushActiveMenu(Menu_Ranking, null);
			onChangeRankingType(gv.RankingTypes.RankingMission);
		}

		private void onClickMissionSingleStart(Unit x)
		{
			// The start button is disabled before routing and is not re-enabled here. In Coop mode
			// this button leads to the anyone-matching flow, not to the single flow.
			MissionSingleStartButton.interactable = false;
			if (GameSettings.Mode == GameSettings.GameMode.Coop)
			{
				onClickMissionMultiAnyone ();
			}
			else
			{
				onClickMissionSingle ();
			}
		}

		private void onClickMissionMultiSpecify(Unit x)
		{
			// Calls the overload of the same name that takes no parameters. The Unit parameter
			// only matches the stream's signature.
			onClickMissionMultiSpecify();
		}

		private void onClickMissionMultiAnyone(Unit x)
		{
			onClickMissionMultiAnyone();
		}

		private void onClickMissionSingle(Unit x)
		{
			// The flag is set before the call, so the flow it starts can read which choice was
			// made.
			GameSettings.IsChoosePlayingStorySingle = true;
			onClickMissionSingle();
		}

		private void onClickMissionCoop(Unit x)
		{
			// Clears the story-single flag, then reuses the anyone-matching flow.
			GameSettings.IsChoosePlayingStorySingle = false;
			onClickMissionMultiAnyone();
		}

		private void onClickFriend(Unit x)
		{
			showMenuMissionSelectPartnerFriend(false);
		}

		private void onClickTeam(Unit x)
		{
			showMenuMissionSelectPartnerTeam(false);
		}

		private static bool isDissolution(Unit x)
		{
			// DateTime.Parse reads TeamDissolutionTime using the current culture and throws on
			// text it cannot parse. The result is true once that time is at or before gv.Now.
			return DateTime.Parse(UniqueComponent<gv>.Instance.TeamDissolutionTime) <= UniqueComponent<gv>.Instance.Now;
		}

		void onBeforeShowMainMenu(Unit a)
		{
			// Acts only when all login animations have played and no popup is active. The flag is
			// cleared first, so the confirm is shown once per set of the flag.
			if (playedAllAnimationAtLogin && ActivePopup.activeSelf == false)
			{
				playedAllAnimationAtLogin = false;

				// The callback ignores which button was chosen, so closing the dialog always
				// returns to the title scene.
				UniqueComponent<MessageBox>.Instance.confirm("@TEXT_11@", "@TEXT_273@",
				                                             (selected) =>
				                                             {
					                                             SceneCoordinator.Instance.toTitle();
				                                             });
			}
		}

		private void onClickMissionFailed(Unit x)
		{
			// A value of 1 is the top of a Unity ScrollRect, so the activity list jumps back to
			// its first entry.
			ActivityScrollView.verticalNormalizedPosition = 1;
		}

		private IObservable<Unit> onClickMenuClassResult(Unit x)
		{
			return getRankingDataAndUpdateRankingAsObservable();
		}

		private IObservable<Unit> onClickMenuMissionClear(Unit x)
		{
			return showBonusChanceByMovieAdsPopupAsObservable(gv.MovieAdsType.MissionClear);
		}

		private IObservable<Unit> onClickMissionFailedConsumeTimeBonus(Unit x)
		{
			return showBonusChanceByMovieAdsPopupAsObservable(gv.MovieAdsType.MissionFailed);
		}

		private IObservable<Unit> onClickMissionFailedConsumeStaminaBonus(Unit x)
		{
			return showBonusChanceByMovieAdsPopupAsObservable(gv.MovieAdsType.ConsumeStaminaAll);
		}

		private void onResetMenuMissionBonusChanceButton(Unit x)
		{
			changeMenuAfterBonusChance();
		}

		private void onClickRegularMissionRanking(Unit x)
		{
			onChangeRankingType(gv.RankingTypes.RankingMission);
		}

		private void onClickEventRanking(Unit x)
		{
			onChangeRankingType(gv.RankingTypes.EventRanking);
		}

		private void onClickTrophyRanking(Unit x)
		{
			onChangeRankingType(gv.RankingTypes.TrophyRanking);
		}

		private static void onBeforeShowMenuTrophy(Unit x)
		{
			UniqueComponent<NowLoading>.Instance.show();
		}

		private static IObservable<GetTrophyInfoResponse> getTrophyInfo(Unit x)
		{
			return WebAPI.getTrophyInfo();
		}

		private void onShowMenuTrophy (GetTrophyInfoResponse result)
		{
			// The trophy data is stored in gv before showTrophy runs, so the rebuilt menu reads
			// the fresh response.
			UniqueComponent<gv>.Instance.TrophyAchievedData = result.TrophyData;

			UniqueComponent<NowLoading>.Instance.hide();

			// Clickguard is raised just before showTrophy and lowered right after it, bracketing
			// the menu rebuild.
			Clickguard.SetActive(true);

			showTrophy();

			Clickguard.SetActive(false);
		}

		private void onClickMenuOtherCommunity(Unit x)
		{
			showMenuOtherCommunity();
		}

		private void onClickMenuOtherHelp(Unit x)
		{
			showMenuOtherHelp();
		}

		private void onClickMenuOtherPrivacyPolicy(Unit x)
		{
			showMenuOtherPrivacyPolicy();
		}

		private void onClickMenuOtherInquiry(Unit x)
		{
			showMenuOtherInquiry();
		}

		private void onClickMenuOtherCredit(Unit x)
		{
			showMenuOtherCredit();
		}

		private void onClickEveryplay(Unit x)
		{
			showEveryplay();
		}

		private void onClickMenuOtherTransfer(Unit x)
		{
			pushActiveMenu(Menu_Other_Transfer, null);
		}

		private static bool isNotEmptyTransferPassword(string x)
		{
			// Both null and "" give false.
			return !string.IsNullOrEmpty (x);
		}

		private void onClickMenuOtherTransferConfirm(Unit x)
		{
			// The password needs at least four characters. A shorter one shows a message and makes
			// no server call.
			if (Password.text.Length >= 4)
			{
				EtcHelper.ProcessWaiting(() => WebAPI.setPassword(Password.text))
					.Subscribe(result =>
					{
						// On success the transfer ID from the server and the typed password are
						// copied into the popup's fields before the popup is shown.
						TransferId.text = result.TransferId;
						ResultPassword.text = Password.text;

						showPopupWindow(Popup_Confirm_Transfer);
					},
					error =>
					{
						UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "引き継ぎパスワードの設定に失敗しました。",
							(selected) =>
							{ 
								// After a failure the user is sent back to the Other menu with
								// changeActiveMenu, not to the transfer screen.
								changeActiveMenu(Menu_Other, null);
							});

					})
					.AddTo(this);
			}
			else
			{
				UniqueComponent<MessageBox>.Instance.show("@TEXT_157@", "@TEXT_792@", null, false);
			}
		}

		private void onClickMenuOtherTransferCancel(Unit x)
		{
			// Clears the typed password so the next visit starts with an empty field.
			Password.text = string.Empty;
			closePopupWindow();
		}

		private void onClickMenuOtherInviteAndCode(Unit x)
		{
			pushActiveMenu(Menu_Other_Invite_And_Code, null);
		}

		private void onClickMenuOtherInviteAndCodeFriendInvite(Unit x)
		{
			pushActiveMenu(Menu_Other_Invite_And_Code_Friend_Invite, null);
		}

		private void onClickMenuOtherInviteAndCodeInputCode(Unit x)
		{
			pushActiveMenu(Menu_Other_Invite_And_Code_Input_Code, null);
		}

		private void onClickLineSendButton(Unit x)
		{
            sendLINE();

		}

		private void onClickCodeConfirm(Unit x)
		{
			// Sends the typed code to the server inside ProcessWaiting. The two CatchIgnore steps
			// show a message and end the stream without passing the error on, so onError below
			// sees only the remaining errors.
			EtcHelper.ProcessWaiting(() => WebAPI.completeRewardCode(CodeField.text))
				.CatchIgnore((UserNotFoundException ex) =>
					{
						UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_198@", null);
					})
				.CatchIgnore((AlreadyInviteCompleteException ex) =>
					{
						UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_197@", null);
					})
				.Subscribe(response =>
					{
						// Each friend entry in the response is merged into gv one at a time with
						// setFriendInfo.
						foreach (CompleteRewardCodeResponse.FriendDataParam y in response.FriendData)
						{
							UniqueComponent<gv>.Instance.setFriendInfo(y);
						}

						// The gift list is cleared first, so it ends up holding exactly the
						// response's gifts instead of adding to the old ones.
						UniqueComponent<gv>.Instance.UserGiftList.Clear();
						foreach (CompleteRewardCodeResponse.GiftParam gift in response.Gift)
						{
							UniqueComponent<gv>.Instance.UserGiftList.Add(gv.UserGift.createUserGift(gift));
						}

						// Sorts the gifts newest first by GetDate. OrderByDescending is stable, so
						// gifts with the same date keep the order they came in.
						UniqueComponent<gv>.Instance.UserGiftList =
							UniqueComponent<gv>.Instance.UserGiftList.OrderByDescending(gift => gift.GetDate).ToList();

						UniqueComponent<MessageBox>.Instance.confirm("@TEXT_74@", "@TEXT_583@", null);

					},
					ex =>
					{
						UniqueComponent<NowLoading>.Instance.hide();
						
						// Several error codes share one message. For example, Not_Found_SerialCode
						// and Invalid_Code both show @TEXT_198@, the same text as the
						// UserNotFoundException case above.
						switch ((ex as DavinciException).Code)
						{
							case ErrorCode.Not_Found_SerialCode:
							case ErrorCode.Invalid_Code:
								UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_198@",
									null);
								break;

							case ErrorCode.Already_Used_SerialCode:
								UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_197@",
									null);
								break;

							case ErrorCode.Already_Send_Friend_Request:
								UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_183@",
																		null);
								break;

							case ErrorCode.Already_Friend:
								UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_178@",
																		null);
								break;

							// Any other code logs the raw error message and shows the generic
							// @TEXT_181@ message.
							default :
								Debug.logger.Log(((UniRx.WWWErrorException)ex).RawErrorMessage);
								UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_181@",
									null);
								break;

						}

					})
					.AddTo(this);
		}

		private static void onClickLobi(Unit x)
		{
			LobiBridge.openLobi();
		}

		private static void onClickLobiRec(Unit x)
		{
			Kayac.Lobi.SDK.LobiRecBridge.PresentLobiPlay();
		}

		private static void onChangeLobiRecEnable(bool isOn)
		{
			// The toggle's new state is written straight to gv's recording setting.
			UniqueComponent<gv>.Instance.setEnableRecord(isOn);
		}

		private static void onClickTwitter(Unit x) {
			Application.OpenURL(GameConfig.Twitter_Url);
		}

		private static void onClickFacebook(Unit x) {
			Application.OpenURL(GameConfig.Facebook_Url);
		}

		private static GameEvent searchCollaboEvent(List<GameEvent> x)
		{
			// Ignores the list it receives and asks gv for the current collaboration event. The
			// result may be null, which onChangeCollaboEventFinish treats as no event.
			return UniqueComponent<gv>.Instance.getCurrentCollaboEvent ();
		}

		private void onChangeCollaboEventFinish(GameEvent collaboEvent)
		{
			if (collaboEvent != null) {
				// The banner sprite is loaded from the "Banner" asset bundle. The banner is made
				// visible only after the sprite arrives.
				UniqueComponent<AssetBundleManager>.Instance.load<Sprite> (collaboEvent.EventBannerId, "Banner").Subscribe (sprite => {
					ToCaEvent.gameObject.SetActive (true);
					ToCaEvent.GetComponent<Image> ().sprite = sprite;
				}, error => {
					// On a load failure the error is only logged, and the banner keeps whatever
					// state it had before.
					Debug.logger.Log(string.Format("アセットバンドルの読み込みに失敗 AvatarId:[{0}]", collaboEvent.EventBannerId));
				}).AddTo (this);
			} else {
				ToCaEvent.gameObject.SetActive (false);
			}
		}

		private void onClickToCaEventBanner(Unit x)
		{
			// Queries gv again at click time instead of reusing the event the banner was built
			// from.
			onClickEventBanner (UniqueComponent<gv>.Instance.getCurrentCollaboEvent ());
		}

		private void onClickAvatarShopButton(Unit x)
		{
			showAvatarShop ();
		}

		private static void onClickCaHp(Unit x)
		{
			Application.OpenURL(GameConfig.Ca_HP_Url);
		}

		private static void onClickCaTwitter(Unit x)
		{
			Application.OpenURL(GameConfig.Ca_Twitter_Url);
		}

		private static void onClickCaPixiv(Unit x)
		{
			Application.OpenURL(GameConfig.Ca_Pixiv_Url);
		}

		private static void onClickLandalioHp(Unit x)
		{
			Application.OpenURL(GameConfig.Landalio_HP_Url);
		}

		private static bool isEnableToChangeAvatarList(List<gv.UserAvatar> x)
		{
			// The avatar list can be changed only when it holds more than one avatar.
			return x.Count() > 1;
		}

		private static void onBeforeChangePlayerAvatar(Unit x)
		{
			UniqueComponent<NowLoading>.Instance.show();
		}

		private void onChangeMenuMypageChangePlayerAvatar(Unit x)
		{
			// NowLoading is hidden on both success and error. The avatar menu is pushed only when
			// the list was built.
			AvatarSelectMenu.createAvatarList(UniqueComponent<gv>.Instance.PossessionAvatarList)
				.Subscribe(
					onNext: result =>
					{
						UniqueComponent<NowLoading>.Instance.hide();

						pushActiveMenu(Menu_Mypage_Change_Player_Avatar, null);
					},
					onError: error => {
						UniqueComponent<NowLoading>.Instance.hide();
						UniqueComponent<MessageBox>.Instance.show("@TEXT_267@", "@TEXT_181@", null, false);
					}
				)
				.AddTo(this);
		}

		private static string getAvatarName(AvatarNode x) {
			return Translator.get (x.Avatar.Name);
		}

		private static string getCompanyName(AvatarNode x) {
			// Puts the translated brand name into the translated @TEXT_404@ template.
			return string.Format(Translator.get("@TEXT_404@"), Translator.get(x.Avatar.Brand));
		}

		private static string getAvatarType(AvatarNode x) {
			return gv.UserAvatar.getAvatarSkillTypeString (x.UserAvatar.EffectiveType, x.UserAvatar.EffectiveValue, x.Avatar.SpecialEffectTextId);
		}

		private static bool enableChangeAvatar(AvatarNode x) {
			// This is the negation of isEquippedAvatar: the equipped avatar cannot be chosen
			// again.
			return !x.Avatar.Id.Equals (UniqueComponent<gv>.Instance.user.EquippedAvatarId);
		}

		private static bool isEquippedAvatar(AvatarNode x) {
			return x.Avatar.Id.Equals (UniqueComponent<gv>.Instance.user.EquippedAvatarId);
		}

		private static string equipAvatarButtonText(bool x) {
			// false gives @TEXT_78@ and true gives @TEXT_211@.
			return !x ? Translator.get ("@TEXT_78@") : Translator.get ("@TEXT_211@");
		}

		private AvatarNode getSelectedAvatar(Unit x)
		{
			return AvatarSelectMenu.SelectNode.Value;
		}

		private void onEquipAvatar(AvatarNode avatar)
		{
			EtcHelper.ProcessWaiting(() => WebAPI.changeAvatar(avatar.Avatar.Id))
				.Subscribe(result =>
					{
						// Stores the AvatarId returned by the server, not the requested one, then
						// refreshes the list so the equipped marks update.
						UniqueComponent<gv>.Instance.user.EquippedAvatarId = result.AvatarId;
						AvatarSelectMenu.refresh();
					},
					ex =>
					{
						// Any failure to equip shows a message and then returns to the title
						// scene.
						UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_158@",
							(select) => { SceneCoordinator.Instance.toTitle(); });
					})
					.AddTo(this);
		}

		private void filteringWeaponSelectMenu(Unit x)
		{
			// There are three cases, checked in order. Slot reset filters the player's weapons.
			// Buy mode filters WeaponSelectMenu's own list with both flags true. Otherwise the
			// detail list is filtered, with IsMyUserWeapon passed through. Each list first has its
			// top weapon moved to the front.
			if (WeaponSelectMenu.IsSlotReset)
			{
				filteringWeaponSlotReset(WeaponSelectMenu.getUserWeaponMovedToTopWeapon(
					UniqueComponent<gv>.Instance.UserWeaponList));
			}
			else
			{
				if (WeaponSelectMenu.IsBuyWeapon)
				{
					filteringUserWeapon(WeaponSelectMenu.getUserWeaponMovedToTopWeapon(WeaponSelectMenu.WeaponList), -1, true, true);
				}
				else
				{
					filteringUserWeapon(
						WeaponSelectMenu.getUserWeaponMovedToTopWeapon(UniqueComponent<gv>.Instance.UserWeaponDetailList), -1,
						UniqueComponent<gv>.Instance.IsMyUserWeapon, false);
				}
			}
		}

		private static void onBeforeShowMenuFriendList(Unit x)
		{
			UniqueComponent<NowLoading>.Instance.show();
		}

		private static IObservable<GetFriendListResponse> onChangeMenuFriendList(Unit x)
		{
			return WebAPI.getFriendList();
		}

		private void onShowMenuFriendList(GetFriendListResponse result)
		{
			UniqueComponent<gv>.Instance.setFriendList(result);
			// Relief-all is enabled only on this accepted-friends view. The other two tabs disable
			// it, which matches onClickSendReliefAll, whose targets all have Friend status.
			SendReliefAllButton.interactable = true;
			
			UniqueComponent<NowLoading>.Instance.hide();

			Clickguard.SetActive(true);

			changeFriendListMenuStatus(UniqueComponent<gv>.Instance.RankOrderAcceptedFriends, gv.Friend.FriendStatus.Friend);

			Clickguard.SetActive(false);
		}

		private void onClickFriendListWaitAccept(Unit x)
		{
			SendReliefAllButton.interactable = false;

			Clickguard.SetActive(true);

			changeFriendListMenuStatus(UniqueComponent<gv>.Instance.WaitAcceptFriends, gv.Friend.FriendStatus.Wait_Accept);

			Clickguard.SetActive(false);
		}

		private void onClickFriendListHoldOtherRequest(Unit x)
		{
			SendReliefAllButton.interactable = false;

			Clickguard.SetActive(true);

			changeFriendListMenuStatus(UniqueComponent<gv>.Instance.HoldOtherRequestFriends, gv.Friend.FriendStatus.Hold_Other_Request);

			Clickguard.SetActive(false);
		}

		private void onClickSendReliefAll(Unit x)
		{
			// The targets are friends with Friend status whose ReliefState is None. Where is lazy,
			// so the filter runs again for both Count and Select.
			var targetUsers = UniqueComponent<gv>.Instance.FriendList.Where(friend => friend.Status == gv.Friend.FriendStatus.Friend && friend.ReliefState == gv.Friend.ReliefStateType.None);

			if (targetUsers.Count() > 0)
			{
				sendReliefSupplies(targetUsers.Select(friend => friend.UserInfo.Id).ToArray());
			}
			else
			{
				// When no friend qualifies, a message is shown instead of sending an empty
				// request.
				UniqueComponent<MessageBox>.Instance.confirm("@TEXT_958@", "@TEXT_959@", null);
			}
		}

		private void onClose(Unit x)
		{
			closePopupWindow();
		}

		private static void onShareResult(Unit x)
		{
		}

		private void onUpdateRankingAfterResult(Unit x)
		{
			updateRankingNodes(true);
		}

		private void onRefreshEventRankingMenu(Unit x)
		{
			// Old nodes are destroyed first, so repeated refreshes do not stack duplicate reward
			// rows.
			EtcHelper.destroyAllChildsForNodeRoot(RankingNodeRoot);

			foreach (Loginv3Response.DisplayRankingEventRewardParam reward in UniqueComponent<gv>.Instance.RankingEventDisplayReward)
			{
				// Creates one node per display reward from gv, in the order gv holds them.
				EventRankingRewardNode.create(RankingNodeRoot, reward.Type, reward.Name, reward.Count, reward.RankFrom, reward.RankTo, reward.ItemId);
			}
		}

		private void confirmChangeGameMode(Unit x)
		{
			UniqueComponent<MessageBox>.Instance.yesNo("@TEXT_53@", "@TEXT_118@",
				(selected) => {
					// Only Yes starts the selected mission. Any other choice does nothing.
					if (selected == MessageBox.Selected.Yes) {
						startSelectedMission();
					}
				});
		}

		private void onClickSlotGachaHorizontal(Unit x)
		{
			showShopWeapon();
		}

		private void onClickAvatarGachaHorizontal(Unit x)
		{
			showAvatarShop ();
		}

		private void onClickZCoinShop(Unit x)
		{
			showZCoinShop();
		}

		private void onClickVaccineShop(Unit x)
		{
			showVaccineShop ();
		}

		private void onClickSCTShop(Unit x)
		{
			showSCTShop ();
		}

		private static void onBeforeBuySlot(Unit x)
		{
			UniqueComponent<NowLoading>.Instance.show();
		}

		private void onBuyWeaponOrTicket(Unit x)
		{
			// openBuyWeapon runs before the weapon-detail menu is pushed.
			openBuyWeapon ();
			pushActiveMenu (Menu_Weapon_Detail, null);
		}

		private void onClickTicketGachaHorizontal(Unit x)
		{
			showShopWeaponSelectTicket ();
		}
	}
}
