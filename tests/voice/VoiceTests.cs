using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace BrareMex.Tests.Voice
{
    /// <summary>
    /// Play, To my phone and forwarding (which keeps IPM.NOTE.FFVOICE) through the ribbon of the Outlook
    /// stand-in, then the rules they rest on. One class: its tests run one after another, so a message box on the
    /// display belongs to the running test.
    /// </summary>
    public class VoiceTests
    {
        const string Header = "To: Test User <user@example.com>\nUnRead: true\n";
        const string VoiceMail = Header + "SenderName: Voice Box\nSenderEmailAddress: 4930999\nSenderEmailType: VOX\nSubject: Voice message from 0301234567\n" +
            "SentOn: 2026-12-02 14:05:00\nMessageClass: IPM.Note.FFVOICE\nTransportHeaders: Received: by voice\\nX-Priroza-Information: msg,17,0301234567,VOX\n" +
            "Attachment: VoiceMessage.wav\n\nYou have a new voice message.\n";
        const string PlainMail = Header + "SenderName: Anna Berg\nSenderEmailAddress: anna@example.com\nSenderEmailType: SMTP\nSubject: Offer\n" +
            "SentOn: 2026-12-01 09:30:00\n\nPlease call back.\n";

        static Dictionary<string, string> Mails(params string[] texts) => texts.Select((t, i) => (t, i)).ToDictionary(m => (m.i + 1) + ".mail", m => m.t);

        static string Caption(string title)
        {
            VoiceUser.WaitFor(() => VoiceUser.WindowTitles().Contains(title), "a message box \"" + title + "\"");
            return title;
        }

        /// <summary>Play: the explorer's button, the inspector's button and the attachment menu save the attachment to
        /// tempvox and start the opener with it.</summary>
        [Fact]
        public void PlayStartsTheOpenerWithTheSavedMessage()
        {
            using (var user = new VoiceUser(Mails(VoiceMail)))
            {
                int n = 0;
                foreach (string[] click in new[] { new[] { "select Inbox 1", "Mail_btnPlayVoice" }, new[] { "open", "btnPlayVoice" }, new[] { "CtxAtt_btnPlayVoice" } })
                {
                    user.Run(click.Take(click.Length - 1).ToArray());
                    user.Click(click.Last());
                    VoiceUser.WaitFor(() => user.Opened.Length > n, "the opener after " + click.Last());
                    string file = user.Opened[n++];
                    Assert.Equal(Path.Combine(user.Dir, "FFUMS", "Clientoutl", "tempvox", "2026-12-02 14_05_00ZVoiceMessage.wav"), file);
                    Assert.Equal("audio of VoiceMessage.wav", File.ReadAllText(file));
                }
            }
        }

        /// <summary>A Play or To my phone clicked while the last one still runs is taken: the newest mail is played once
        /// that job ends.</summary>
        [Fact]
        public void ASecondClickWhileTheLastJobRunsIsTaken()
        {
            using (var user = new VoiceUser(Mails(VoiceMail, VoiceMail.Replace("14:05:00", "15:10:00"))))
            {
                Assert.DoesNotContain("error", user.Run("select Inbox 1", "click Mail_btnPlayVoice", "select Inbox 2", "click Mail_btnPlayVoice"));
                VoiceUser.WaitFor(() => user.Opened.Any(f => f.EndsWith("15_10_00ZVoiceMessage.wav")), "the opener for the second mail");
                Assert.DoesNotContain("error", user.Run("click Mail_btnToMyPhone", "click Mail_btnToMyPhone"));
                VoiceUser.WaitFor(() => user.Calls.Length > 0, "a call record");
            }
        }

        /// <summary>To my phone: from the same three places the server gets the call with the user's numbers, the caller from
        /// the information header and the audio; the mail turns read and is saved.</summary>
        [Fact]
        public void ToMyPhoneLeavesTheCallAtTheServerAndMarksTheMailRead()
        {
            using (var user = new VoiceUser(Mails(VoiceMail)))
            {
                Assert.Contains("UnRead: True", user.Run("select Inbox 1", "show"));
                int n = 0;
                foreach (string[] click in new[] { new[] { "Mail_btnToMyPhone" }, new[] { "open", "btnToMyPhone" }, new[] { "CtxAtt_btnToMyPhone" } })
                {
                    user.Run(click.Take(click.Length - 1).ToArray());
                    user.Click(click.Last());
                    VoiceUser.WaitFor(() => user.Calls.Length > n, "a call record after " + click.Last());
                    string[] call = File.ReadAllLines(user.Calls[n++]);
                    Assert.Equal(new[] { "PhoneNumber=" + VoiceUser.MyPhone, "CallerNumber=0301234567", "EnableCallerNumberReporting=1", "VoiceAddress=" + VoiceUser.Voicebox,
                        "Gateway=VOICEGW1", "MessageTime=2026-12-02 14:05" }, call.Take(6));
                    Assert.Equal("audio of VoiceMessage.wav", File.ReadAllText(Path.Combine(user.Dir, "srv", "outbox", call.Last().Substring(12))));
                    string mail = user.Run("show");
                    Assert.Contains("UnRead: False", mail);
                    Assert.Contains("Saved: True", mail);
                }
            }
        }

        /// <summary>The forward of a voice mail keeps the class IPM.NOTE.FFVOICE; a plain mail's forward stays IPM.Note.
        /// The inspector shows the voice buttons for the voice mail only.</summary>
        [Fact]
        public void ForwardOfAVoiceMailKeepsItsClass()
        {
            using (var user = new VoiceUser(Mails(VoiceMail, PlainMail)))
            {
                Assert.EndsWith("visible", user.Run("open Inbox 1", "visible btnPlayVoice").Trim());
                Assert.Contains("MessageClass: IPM.NOTE.FFVOICE", user.Run("forward", "show"));
                Assert.EndsWith("hidden", user.Run("close", "close", "open Inbox 2", "visible btnPlayVoice").Trim());
                Assert.Contains("MessageClass: IPM.Note\n", user.Run("forward", "show").Replace("\r", ""));
            }
        }

        /// <summary>Each criterion of a voice message alone makes the mail playable: the information header's VOX item,
        /// the class, the sender type VOX, the exact attachment name (any case). A mail with none (its attachment only
        /// contains the name) is refused with the "Is no voice message" box and nothing is opened.</summary>
        [Fact]
        public void EachVoiceCriterionAloneMakesAMailPlayable()
        {
            string Mail(string fields, string att, int day) => Header + "SenderEmailType: SMTP\nSubject: m" + day + "\nSentOn: 2026-11-" + day + " 10:00:00\n" + fields + "Attachment: " + att + "\n\nx\n";
            var mails = Mails(
                Mail("TransportHeaders: X-Priroza-Information: msg,18,0301111111,VOX\n", "Msg-VoiceMessage-1.wav", 11),
                Mail("MessageClass: IPM.Note.FFVOICE\n", "Msg-VoiceMessage-2.wav", 12),
                Mail("SenderEmailType: VOX\n", "Msg-VoiceMessage-3.mp3", 13),
                Mail("", "voicemessage.MP3", 14),
                Mail("", "Msg-VoiceMessage-5.wav", 15));
            using (var user = new VoiceUser(mails))
            {
                for (int i = 1; i <= 4; i++)
                {
                    user.Run("select Inbox " + i);
                    user.Click("Mail_btnPlayVoice");
                    VoiceUser.WaitFor(() => user.Opened.Length == i, "the opener for mail " + i);
                }
                Assert.Equal(new[] { "Msg-VoiceMessage-1.wav", "Msg-VoiceMessage-2.wav", "Msg-VoiceMessage-3.mp3", "voicemessage.MP3" }, user.Opened.Select(f => Path.GetFileName(f).Substring(20)));
                user.Run("select Inbox 5");
                user.Click("Mail_btnPlayVoice");
                Caption("Play Message");
                Assert.Equal(4, user.Opened.Length);
            }
        }

        /// <summary>The user hears of failures through the VoxException's box: a voice mail without its attachment
        /// plays nothing, and To my phone sends no audio, which the server refuses (the mail stays unread); without a
        /// voicebox number To my phone stops before the server.</summary>
        [Fact]
        public void ServerErrorAndMissingVoiceboxReachTheUserAsMessageBox()
        {
            string noAttachment = VoiceMail.Replace("Attachment: VoiceMessage.wav\n", "");
            using (var user = new VoiceUser(Mails(noAttachment)))
            {
                user.Run("select Inbox 1", "click Mail_btnPlayVoice");
                user.Run("click Mail_btnToMyPhone");
                Caption("To my Phone");
                Assert.Contains("ToMyPhone: Received gateway play error: 1", user.Log);
                Assert.Contains("UnRead: True", user.Run("show"));
                Assert.Empty(user.Calls);
                Assert.Empty(user.Opened);
            }
            using (var user = new VoiceUser(Mails(VoiceMail), voicebox: false))
            {
                user.Run("select Inbox 1", "click Mail_btnToMyPhone");
                Caption("To my Phone");
                Assert.Contains("ToMyPhone: No PhoneNumber given", user.Log);
                Assert.Empty(user.Calls);
            }
        }
    }
}
