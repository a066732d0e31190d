// What the screen shows, read as lines: the scene, the views (Menu_ and Popup_ objects) that are on, the
// texts, controls and lights of the live objects, message boxes, the addresses opened, the ads shown,
// and what the game server stand-in was asked.
using System.Collections.Generic;
using System.Linq;
using Renlenia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public class Screen
    {
        private readonly Stubs.GameServer server;

        public Screen(Stubs.GameServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Builds sorted key/value lines that Program.Run compares key by key. A later write to the
        /// same key replaces an earlier one, so two shown message boxes leave only the last.
        /// </summary>
        public SortedDictionary<string, string> Read()
        {
            var lines = new SortedDictionary<string, string> { { "scene", SceneManager.GetActiveScene().name } };
            // Lists inactive objects whose parent is active in the hierarchy, or that have no
            // parent. Children of a hidden object are left out, and Menu_ and Popup_ objects are
            // left out because their state shows as "view" lines.
            foreach (var go in Engine.AllObjects.Where(x => !x.activeSelf && !x.name.StartsWith("Menu_") && !x.name.StartsWith("Popup_")
                                                              && (x.transform.parent == null || x.transform.parent.gameObject.activeInHierarchy)))
            {
                lines["hidden " + go.name] = "yes";
            }
            foreach (var go in Engine.AllObjects.Where(x => x.activeInHierarchy))
            {
                if (go.name.StartsWith("Menu_") || go.name.StartsWith("Popup_"))
                {
                    lines["view " + go.name] = "on";
                }
                // Keys use the object's name, so two live objects of the same name share one line
                // and the last one read wins.
                foreach (var c in go.GetComponents<Component>())
                {
                    var text = c as Text;
                    var input = c as InputField;
                    var selectable = c as Selectable;
                    var light = c as Light;
                    // Empty texts are skipped, so a blank label adds no line.
                    if (text != null && !string.IsNullOrEmpty(text.text)) lines["text " + go.name] = text.text;
                    if (input != null) lines["input " + go.name] = input.text;
                    if (c is Toggle) lines["toggle " + go.name] = ((Toggle)c).isOn ? "on" : "off";
                    if (selectable != null && !selectable.interactable) lines["unusable " + go.name] = "yes";
                    var fsm = c as PlayMakerFSM;
                    // An FSM shows up only when it has variables, joined as "key=value" pairs.
                    if (fsm != null && fsm.Variables.Count > 0) lines["fsm " + go.name + " " + fsm.FsmName] = string.Join(", ", fsm.Variables.Select(v => v.Key + "=" + v.Value));
                    var mission = c as GameController;
                    if (mission != null) lines["mission"] = string.Format("level {0}, text {1}, cleared {2}", mission.MissionLevel, mission.PhaseText, mission.IsMissionCleared);
                    if (c is Image && ((Image)c).sprite != null) lines["image " + go.name] = ((Image)c).sprite.name;
                    if (light != null) lines["light " + go.name] = string.Format("range {0} angle {1} intensity {2}", light.range, light.spotAngle, light.intensity);
                }
            }
            foreach (var box in Engine.AllObjects.SelectMany(x => x.GetComponents<MessageBox>()).Where(x => x.IsShown))
            {
                lines["message box"] = box.Title + " / " + box.Message;
            }
            var player = Object.FindObjectOfType<gv>();
            // The player line appears only once gv exists and its user has a name.
            if (player != null && player.user.UserName != null)
            {
                lines["player"] = string.Format("{0} {1} class {2}, {3} friends, {4} gifts, avatar {5}", player.user.Id, player.user.UserName,
                    player.user.Class, player.FriendList.Count, player.UserGiftList.Count, player.user.EquippedAvatarId);
            }
            lines["photon"] = PhotonNetwork.connectionStateDetailed.ToString();
            if (PhotonNetwork.room != null) lines["room"] = PhotonNetwork.room.ToString();
            // Only the latest request that carried an SQL lobby filter is shown.
            var join = PhotonNetwork.Requests.LastOrDefault(r => r.SqlLobbyFilter != null);
            if (join != null) lines["room filter asked"] = join.Operation + " " + join.SqlLobbyFilter;
            var urls = Application.OpenedUrls.ToList();
            // URLs, ads and server requests are numbered from 1 in the order they were recorded.
            // Request keys also carry the path, and the request body is the value.
            for (var i = 0; i < urls.Count; i++) lines["opened url " + (i + 1)] = urls[i];
            var ads = UnityEngine.Advertisements.Advertisement.Shown.ToList();
            for (var i = 0; i < ads.Count; i++) lines["ad shown " + (i + 1)] = ads[i];
            var requests = server.Requests.ToList();
            for (var i = 0; i < requests.Count; i++) lines["server got " + (i + 1) + " " + requests[i].Path] = requests[i].Body;
            return lines;
        }
    }
}
