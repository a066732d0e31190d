/*
 * Reads the server's reply to a weapon slot reset-count initialisation. The base response parses
 * the request first. The constructor then pulls the WeaponData dictionary and the Vaccine count
 * out of Result. WeaponDataParam keeps that nested dictionary, and each of its properties looks up
 * its key again on every read, so a missing key or a wrong type fails only when that property is
 * read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renlenia
{
    public class InitWeaponSlotResetCountResponse : Davinci.Unity.Network.SuccessResponse
    {
        /// <summary>
        /// Typed view over one weapon's dictionary. Data must be assigned before any property is
        /// read, or the lookup throws on a null dictionary.
        /// </summary>
        public class WeaponDataParam
        {
            public WeaponDataParam()
            {

            }
            public Dictionary<string, object> Data { private get; set; }
            public string WeaponId { get { return (string)(Data["WeaponId"]); } }    //所持している武器ID
            public bool WeaponIsNew { get { return (bool)(Data["WeaponIsNew"]); } }   //所持している武器が新規かどうか
            /// <summary>
            /// Numbers arrive boxed as long, so each is unboxed as long first and then narrowed to
            /// int; unboxing straight to int would throw InvalidCastException.
            /// </summary>
            public int WeaponStrengthenLevel { get { return (int)(long)(Data["WeaponStrengthenLevel"]); } }    //所持している武器の強化レベル
            public int WeaponSkillLevel { get { return (int)(long)(Data["WeaponSkillLevel"]); } }  //所持している武器のスキルレベル
            public int WeaponSkillExperience { get { return (int)(long)(Data["WeaponSkillExperience"]); } }    //所持している武器のスキル経験値

            /// <summary>
            /// The three slots are stored as numbered Type/Value pairs, 1 to 3, with each pair read
            /// from its own keys.
            /// </summary>
            public int SlotEffectiveType1 { get { return (int)(long)(Data["SlotEffectiveType1"]); } } //スロットに刻まれている効果[0]
            public int SlotEffectiveValue1 { get { return (int)(long)(Data["SlotEffectiveValue1"]); } }  //スロットに刻まれている効果値[0]
            public int SlotEffectiveType2 { get { return (int)(long)(Data["SlotEffectiveType2"]); } }    //スロットに刻まれている効果[1]
            public int SlotEffectiveValue2 { get { return (int)(long)(Data["SlotEffectiveValue2"]); } } //スロットに刻まれている効果値[1]
            public int SlotEffectiveType3 { get { return (int)(long)(Data["SlotEffectiveType3"]); } }  //スロットに刻まれている効果[2]
            public int SlotEffectiveValue3 { get { return (int)(long)(Data["SlotEffectiveValue3"]); } }    //スロットに刻まれている効果値[2]

            public int SlotNum { get { return (int)(long)(Data["SlotNum"]); } }    //開いているスロット数
            public int SlotExperience { get { return (int)(long)(Data["SlotExperience"]); } }  //スロット経験値
            public int SlotResetCount { get { return (int)(long)(Data["SlotResetCount"]); } }  //スロットリセットカウント
            public int ViewMovieAdsCount { get { return (int)(long)(Data["ViewMovieAdsCount"]); } }    //動画広告視聴回数
        };
        public InitWeaponSlotResetCountResponse(WWW www) : base(www)
        {
            // The base constructor has already filled Result when this runs; Vaccine is read once
            // here, unlike the weapon fields, which are read on each access.
            WeaponData = new WeaponDataParam();
            WeaponData.Data = (Dictionary<string, object>)(Result["WeaponData"]);
            Vaccine = (int)(long)(Result["Vaccine"]);
        }

        public WeaponDataParam WeaponData { get; set; } //武器
        public int Vaccine { get; set; }   //獲得ビタミン数
    }
}
