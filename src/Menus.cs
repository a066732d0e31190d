using System;
using System.Collections.Generic;
using System.Linq;
using Davinci.Unity;
using Davinci.Unity.Utils;
using Renlenia.Helper;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Renlenia
{
    /// <summary>
    /// アバターのマスター (an avatar's text ids)
    /// </summary>
    public class Avatar
    {
        public string Id;
        public string Name;
        public string Brand;
        public string SpecialEffectTextId;
    }

    /// <summary>
    /// アバター一覧の一件: a child of the list, selected by its button.
    /// </summary>
    public class AvatarNode : MyMonoBehaviour
    {
        public Avatar Avatar;
        public gv.UserAvatar UserAvatar;
    }

    /// <summary>
    /// アバター選択メニュー: one node per owned avatar under this object.
    /// </summary>
    public class AvatarSelectMenu : MyMonoBehaviour
    {
        public ReactiveProperty<AvatarNode> SelectNode = new ReactiveProperty<AvatarNode>();

        private List<gv.UserAvatar> avatars = new List<gv.UserAvatar>();

        /// <summary>
        /// Builds the nodes and selects the equipped avatar (else the first); emits once built.
        /// </summary>
        public IObservable<Unit> createAvatarList(List<gv.UserAvatar> userAvatars)
        {
            avatars = userAvatars.ToList();
            return Observable.Return(Unit.Default).Do(_ => build(UniqueComponent<gv>.Instance.user.EquippedAvatarId));
        }

        /// <summary>
        /// Rebuilds the nodes, keeping the selected avatar selected (its new node notifies).
        /// </summary>
        public void refresh()
        {
            build(SelectNode.Value != null ? SelectNode.Value.Avatar.Id : null);
        }

        private void build(string selectId)
        {
            EtcHelper.destroyAllChildsForNodeRoot(gameObject);
            AvatarNode select = null;
            foreach (gv.UserAvatar userAvatar in avatars)
            {
                var go = EtcHelper.addNode(gameObject, userAvatar.AvatarId, userAvatar.Name);
                var node = go.AddComponent<AvatarNode>();
                node.UserAvatar = userAvatar;
                node.Avatar = new Avatar
                {
                    Id = userAvatar.AvatarId, Name = userAvatar.Name, Brand = userAvatar.Brand,
                    SpecialEffectTextId = userAvatar.SpecialEffectTextId
                };
                go.AddComponent<Button>().onClick.AddListener(() => SelectNode.Value = node);
                if (select == null || node.Avatar.Id == selectId)
                {
                    select = node;
                }
            }
            SelectNode.Value = select;
        }
    }

    /// <summary>
    /// 武器選択メニュー: its mode and the weapons on sale.
    /// </summary>
    public class WeaponSelectMenu : MyMonoBehaviour
    {
        public bool IsSlotReset;
        public bool IsBuyWeapon;
        public List<gv.UserWeapon> WeaponList = new List<gv.UserWeapon>();

        /// <summary>
        /// The same weapons with those the player owns first (order kept otherwise).
        /// </summary>
        public List<gv.UserWeapon> getUserWeaponMovedToTopWeapon(List<gv.UserWeapon> weapons)
        {
            var owned = new HashSet<string>(UniqueComponent<gv>.Instance.UserWeaponList.Select(w => w.WeaponId));
            return weapons.OrderBy(w => !owned.Contains(w.WeaponId)).ToList();
        }
    }

    /// <summary>
    /// イベントランキング報酬の一行
    /// </summary>
    public class EventRankingRewardNode : MyMonoBehaviour
    {
        public int Type;
        public string RewardName;
        public int Count;
        public int RankFrom;
        public int RankTo;
        public string ItemId;

        public static EventRankingRewardNode create(GameObject parent, int type, string name, int count, int rankFrom, int rankTo, string itemId)
        {
            var go = EtcHelper.addNode(parent, itemId, string.Format("{0}-{1} {2} {3}", rankFrom, rankTo, name, count));
            var node = go.AddComponent<EventRankingRewardNode>();
            node.Type = type;
            node.RewardName = name;
            node.Count = count;
            node.RankFrom = rankFrom;
            node.RankTo = rankTo;
            node.ItemId = itemId;
            return node;
        }
    }

    // Types that are only the type of a field of MainMenu.
    public class Profile : MyMonoBehaviour { }
    public class SlotIcon : MyMonoBehaviour { }
    public class WeaponStrengthenMenu : MyMonoBehaviour { }
    public class RankingResultWindow : MyMonoBehaviour { }
    public class EventBannerSelectMenu : MyMonoBehaviour { }
    public class CommercialEventInfo : MyMonoBehaviour { }
    public class CommercialWeaponShopInfo : MyMonoBehaviour { }
    public class CommercialRMCInfo : MyMonoBehaviour { }
}
