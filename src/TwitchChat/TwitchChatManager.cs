/*
 * Joins a Twitch channel's IRC chat anonymously over plain TCP and turns each chat line into a
 * TextMeshPro entry, with emote images laid over placeholder dashes. Update hands bytes already
 * received to ReadMessage, which splits them into lines. SendSfsMessage then parses tagged PRIVMSG
 * lines for the sender and emote ranges, and answers PING lines. Lines from the game server's text
 * chat pass through the same parser. Emote textures are downloaded once per id and cached, and the
 * panel keeps at most 15 entries, dropping the oldest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace TwitchChat
{
    /// <summary>
    /// Represents one rendered chat entry. emotList is keyed by the emote's start offset, so
    /// iterating it walks the emotes in message order.
    /// </summary>
    class ChatLists
    {
        public string displayName;
        public TMP_Text chatText;
        public SortedList<int, EmoteInfo> emotList = new SortedList<int, EmoteInfo>();
    }
    /// <summary>
    /// emoteStart and emoteEnd are inclusive character offsets into the message text. possionIndex
    /// is the index of the placeholder dash in the displayed text that the image is centered on.
    /// </summary>
    class EmoteInfo
    {
        public RectTransform emoImage;
        public int possionIndex;
        public string emoteId;
        public int emoteStart;
        public int emoteEnd;
    }

    /// <summary>
    /// reads the twitch channel chat and shows messages with emotes
    /// </summary>
    public class TwitchChatManager : MonoBehaviour
    {
        TcpClient twitchClient;
        StreamWriter writer;
        NetworkStream networkStream;
        byte[] readBuffer = new byte[4096];
        /// <summary>
        /// Sized for the most characters 4096 bytes can decode to, so one read always fits.
        /// </summary>
        char[] charBuffer = new char[Encoding.UTF8.GetMaxCharCount(4096)];
        /// <summary>
        /// The decoder carries a UTF-8 sequence split across two reads into the next one, and
        /// pendingText holds a line that has not yet ended.
        /// </summary>
        Decoder textDecoder = Encoding.UTF8.GetDecoder();
        StringBuilder pendingText = new StringBuilder();
        Dictionary<string, Texture> emotDir = new Dictionary<string, Texture>();
        /// <summary>
        /// Entries in display order, oldest first, so dequeueing removes the top one.
        /// </summary>
        Queue<ChatLists> chatList = new Queue<ChatLists>();
        string text = "@badge-info=;badges=broadcaster/1;client-nonce=649202830686c1f2c731719afa66e8f5;color=;display-name=meltadex;emotes=88:3-10/41:16-23;flags=;id=31f5976a-0c7f-4921-8e62-9e538defe130;mod=0;room-id=247069247;subscriber=0;tmi-sent-ts=1597070536126;turbo=0;user-id=247069247;user-type= :meltadex!meltadex@meltadex.tmi.twitch.tv PRIVMSG #meltadex :Hi PogChamp hey Kreygasm";
        [SerializeField]
        RawImage emotPrefab;
        [SerializeField]
        TMP_Text textPrefab;
        [SerializeField]
        Transform parentTransform;
        [SerializeField]
        GameObject uiRoot;
        /// <summary>
        /// Shows the message response that SetMessageText puts on screen.
        /// </summary>
        [SerializeField]
        TMP_Text messageText;
        private void Start()
        {
            // Text chat from the game server and cockpit mode changes are followed until OnDestroy
            // unsubscribes.
            TSfsManager.OnTextChat += OnChatRobotMessage;
            CockpitChangeButton.CockpitModeChange += OnCockpitPanelChange;
            PerformenceTest.twitchPanel = gameObject;
        }

        private void OnDestroy()
        {
            TSfsManager.OnTextChat -= OnChatRobotMessage;
            CockpitChangeButton.CockpitModeChange -= OnCockpitPanelChange;         
            if (twitchClient != null)
            {
                twitchClient.Close();
                networkStream.Close();
                writer.Close();
            }
        }

        void OnCockpitPanelChange(bool show)
        {
            uiRoot.SetActive(show);
        }
        // Update is called once per frame
        void Update()
        {
            // Only bytes that have already arrived are read, and only complete lines are processed,
            // so the main thread never waits for data.
            if ((twitchClient != null && twitchClient.Available > 0 && networkStream.DataAvailable))
            {
                ReadMessage();
            }
        }
        /// <summary>
        /// Server chat lines go through the same parser as lines read from Twitch, but only when
        /// chat is enabled.
        /// </summary>
        void OnChatRobotMessage(string chatMessage)
        {
            if (GameManager.isChatEnabled)
            {
                SendSfsMessage(chatMessage);
            }
        }

       

        void TestJoin()
        {
            JoinChannel("test");
        }

        /// <summary>
        /// Any earlier connection is closed first. The TcpClient constructor connects before
        /// returning, so this call waits on the network. Resetting the pending text and the decoder
        /// keeps leftovers from the old connection out of the new one.
        /// </summary>
        public void JoinChannel(string channelName)
        {
            Debug.Log("join channel" + channelName);
            if (twitchClient != null)
            {
                twitchClient.Close();
                networkStream.Close();
                writer.Close();
            }
    
            twitchClient = new TcpClient("irc.chat.twitch.tv", 6667);
            networkStream = twitchClient.GetStream();
            writer = new StreamWriter(networkStream);
            pendingText.Length = 0;
            textDecoder.Reset();

            writer.WriteLine("NICK justinfan12345");
            writer.WriteLine("JOIN #" + channelName);
            // Requesting tags is what puts the display-name and emotes fields into each PRIVMSG,
            // and SendSfsMessage depends on them.
            writer.WriteLine("CAP REQ :twitch.tv/tags");
            writer.Flush();
        }
        /// <summary>
        /// Requires a prior JoinChannel for writer. The connection stays open after leaving.
        /// </summary>
        public void LeaveChannel(string channelName)
        {
            Debug.Log("leave channel" + channelName);
            writer.WriteLine("PART #" + channelName);
            writer.Flush();
        }

        /// <summary>
        /// Puts a message response on screen; the previous one is replaced.
        /// </summary>
        public void SetMessageText(string message)
        {
            messageText.text = EscapeRichText(message);
        }

        /// <summary>
        /// Adds a message as a chat line of its own, with no sender name or emotes. Like the lines
        /// read from the channel it counts towards the 15 lines kept.
        /// </summary>
        public void SendMessageToChat(string message)
        {
            ChatLists chatInfo = new ChatLists();
            TMP_Text displayText = Instantiate(textPrefab, parentTransform);
            displayText.text = EscapeRichText(message);
            displayText.ForceMeshUpdate();
            chatInfo.chatText = displayText;

            chatList.Enqueue(chatInfo);
            if (chatList.Count > 15)
            {
                Destroy(chatList.Dequeue().chatText.gameObject);
            }

            RectTransform textRect = displayText.GetComponent<RectTransform>();
            textRect.sizeDelta = new Vector2(textRect.sizeDelta.x, displayText.textInfo.lineCount * (displayText.fontSize + 3));
        }

        /// <summary>
        /// Reads at most 4096 bytes per call and handles every complete line in them. Lines end at
        /// '\n' with a trailing '\r' stripped. The unfinished tail stays in pendingText for the
        /// next frame. For example, the buffered text "PING :x\r\nPRIV" handles "PING :x" and keeps
        /// "PRIV".
        /// </summary>
        void ReadMessage()
        {
            float time1 = Time.time;

            int byteCount = networkStream.Read(readBuffer, 0, readBuffer.Length);
            int charCount = textDecoder.GetChars(readBuffer, 0, byteCount, charBuffer, 0);
            pendingText.Append(charBuffer, 0, charCount);
            string buffered = pendingText.ToString();
            int lineStart = 0;
            int lineEnd;
            while ((lineEnd = buffered.IndexOf('\n', lineStart)) >= 0)
            {
                string message = buffered.Substring(lineStart, lineEnd - lineStart).TrimEnd('\r');
                lineStart = lineEnd + 1;
                float time2 = Time.time;
                SendSfsMessage(message);

                print("readTime  " + (time2-time1).ToString() + " process "+ (Time.time - time2).ToString() + "total    "+( Time.time - time1).ToString()+" "+ message);
            }
            pendingText.Remove(0, lineStart);
        }

        void SendSfsMessage(string message)
        {
            if (message.Contains("PRIVMSG"))
            {
                if (GameManager.isSuperUser)  // superuser
                {
                    SmartfoxManager.instance.sfsPublicMessages.sendMsg(message);
                }
               
                // 13 and 7 are the lengths of "display-name=" and "emotes=", so each substring
                // starts right after its key and runs to the next ';'.
                int nameStart = message.IndexOf("display-name=", 1) + 13;
                int nameEnd = message.IndexOf(";", nameStart);
                string displayName = message.Substring(nameStart, nameEnd - nameStart);
                int emoteStart = message.IndexOf("emotes=", 0) + 7;

                int emoteEnd = message.IndexOf(";", emoteStart);
                string emoteLists = message.Substring(emoteStart, emoteEnd - emoteStart);

                print(message);
                print(emoteLists);

                // The 9 characters of "PRIVMSG #" are skipped, and the text follows the next ':'.
                // For example, "PRIVMSG #chan :hello" gives "chan :hello", whose colon at 5 leaves
                // "hello".
                int indexPos = (message.IndexOf("PRIVMSG #", 0));
                string messageWithData = message.Substring(indexPos + 9);
                indexPos = messageWithData.IndexOf(":", 1);
                string messageText = messageWithData.Substring(indexPos + 1);

                print(string.Format("{0}: {1}", displayName, messageText));

                ChatLists chatInfo = new ChatLists();

                TMPro.TMP_Text displayText = Instantiate(textPrefab, parentTransform);
                displayText.text = "<color=#3391B7ff>" + EscapeRichText(displayName) + ":</color> ";

                // Mirrors only the visible characters, without color tags, so its length lines up
                // with TextMeshPro's character indices.
                string displayString = displayName + ": ";
                chatInfo.chatText = displayText;
                //Get Emote ID :3-11
                if (emoteLists != "")
                {
                    foreach (string emot in emoteLists.Split('/'))
                    {

                        // Each '/'-separated part reads id:start-end,start-end, so "25:0-4,12-16"
                        // splits into id 25 with ranges 0–4 and 12–16. A number that fails to
                        // parse stays 0.
                        string[] emoIdStartEnd = emot.Split(':', '-', ',');
                        for (int i = 1; i + 1 < emoIdStartEnd.Length; i += 2)
                        {
                            int start = 0;
                            int end = 0;

                            Int32.TryParse(emoIdStartEnd[i], out start);
                            Int32.TryParse(emoIdStartEnd[i + 1], out end);


                            UnityEngine.Debug.Log(emoIdStartEnd[0] + " :  " + start.ToString() + " " + end.ToString());
                            EmoteInfo emo = new EmoteInfo();
                            emo.emoteId = emoIdStartEnd[0];
                            emo.emoteStart = start;
                            emo.emoteEnd = end;

                            // A second emote at the same start offset is dropped.
                            if (!chatInfo.emotList.ContainsKey(start))
                            {
                                chatInfo.emotList.Add(start, emo);
                            }
                        }
                    }


                    int lastPos = 0;
                    foreach (var item in chatInfo.emotList)
                    {
                        EmoteInfo emo = item.Value;
                        // Ranges that overlap an earlier one, run backwards, or reach past the
                        // message are skipped, and their text stays in the following segment.
                        if (emo.emoteStart < lastPos || emo.emoteEnd < emo.emoteStart || emo.emoteEnd >= messageText.Length)
                        {
                            continue;
                        }
                        // The text before the emote is followed by a two-space, dash, two-space
                        // placeholder. In "ann: " plus "hi  -  ", the length is 12, so
                        // possionIndex 9 is the dash.
                        string showText = messageText.Substring(lastPos, emo.emoteStart - lastPos) + "  -  ";

                        chatInfo.chatText.text += EscapeRichText(showText);

                        // Without this update, characterInfo would still hold the previous layout
                        // when SetEmotPosition reads the dash position.
                        displayText.ForceMeshUpdate();// need to update to get characters position

                        displayString += showText;
                        emo.possionIndex = displayString.Length - 3;

                        UnityEngine.Debug.Log(emo.possionIndex.ToString()+" "+ (displayString.Length).ToString()+ "   "+ showText);
                        lastPos = emo.emoteEnd + 1;

                        // A cached texture is placed at once; otherwise LoadEmot downloads it and
                        // places it later.
                        if (emotDir.ContainsKey(emo.emoteId))
                        {
                            SetEmotPosition(emotDir[emo.emoteId], displayText, emo);
                        }
                        else
                        {
                            StartCoroutine(LoadEmot(displayText, emo));
                        }
                    }
                    // add the last part
                    if (lastPos < messageText.Length)
                    {
                        chatInfo.chatText.text += EscapeRichText(messageText.Substring(lastPos, messageText.Length - lastPos));
                        displayText.ForceMeshUpdate();
                    }
                }
                else
                {

                    chatInfo.chatText.text += EscapeRichText(messageText);

                    displayText.ForceMeshUpdate();
                }

                // Server-chat and Twitch lines share the same 15-entry limit as SendMessageToChat.
                chatList.Enqueue(chatInfo);
                ////delete
                if (chatList.Count > 15)
                {
                    Destroy(chatList.Dequeue().chatText.gameObject);
                }

                RectTransform textRect = displayText.GetComponent<RectTransform>(); //// resize the background
                textRect.sizeDelta = new Vector2(textRect.sizeDelta.x, displayText.textInfo.lineCount * (displayText.fontSize + 3));

            }
            else
            {
                if (message.StartsWith("PING "))
                {
                    // IRC servers expect a PONG carrying the PING's payload to keep the connection
                    // open.
                    writer.WriteLine(message.Replace("PING", "PONG"));
                    writer.Flush();
                    Debug.Log("twich ping");
                }
            }
        }

        /// <summary>
        /// Wraps each '&lt;' in noparse, so chat text shows it literally instead of TextMeshPro
        /// reading it as a tag.
        /// </summary>
        private static string EscapeRichText(string value)
        {
            return value.Replace("<", "<noparse><</noparse>");
        }

        /// <summary>
        /// The image becomes a child of the text and is centered on the average of the dash
        /// character's four corners. An index beyond characterInfo logs an error and hides the
        /// image.
        /// </summary>
        void SetEmotPosition(Texture emot, TMP_Text textDisplay, EmoteInfo info)
        {
            RawImage emotImage = Instantiate(emotPrefab, textDisplay.transform);
            emotImage.texture = emot;
            info.emoImage = emotImage.rectTransform;
            if (info.possionIndex < textDisplay.textInfo.characterInfo.Length)
            {
                var charInfo = textDisplay.textInfo.characterInfo[info.possionIndex]; // caculation of emoji position
                info.emoImage.anchoredPosition = (charInfo.topLeft + charInfo.topRight + charInfo.bottomLeft + charInfo.bottomRight) / 4;
            }
            else
            {
                Debug.LogError("emoji possiton wrong" + info.possionIndex.ToString());
                info.emoImage.gameObject.SetActive(false);
            }

        }
        /// <summary>
        /// Downloads the emote image by id from Twitch's emote CDN. On failure it logs and leaves
        /// the dash without an image. On success it caches the texture for later messages and
        /// places it.
        /// </summary>
        IEnumerator LoadEmot(TMP_Text textDisplay, EmoteInfo info)
        {
            string url = string.Format("https://static-cdn.jtvnw.net/emoticons/v1/{0}/1.0", info.emoteId);
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
            {

                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log("twitch " + www.error);
                }
                else
                {
                    Texture2D downloadedTexture = DownloadHandlerTexture.GetContent(www);
                    emotDir[info.emoteId] = downloadedTexture;
                    SetEmotPosition(downloadedTexture, textDisplay, info);
                }
            }
        }
    }
}
