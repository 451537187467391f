using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Devices;
using Fenvilor.Udp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fenvilor.Tests
{
    public class UdpTests
    {
        const string TrainHost = "FENVILOR_TRAIN_HOST=127.0.0.2";

        /// <summary>The texture took the size of each of the train's two JPEGs while the app ran on.</summary>
        static void AssertShowsBothFrames(App app, Func<Texture2D> texture)
        {
            // Samples the size every 0.1 s over 0.8 s; the texture is read through a delegate, so
            // a texture that is replaced between samples is still seen.
            var sizes = new HashSet<string>();
            for (int i = 0; i < 8; i++)
            {
                app.Do("wait 0.1");
                sizes.Add(texture().width + "x" + texture().height);
            }
            // 32x24 and 48x32 are the sizes of the train's two JPEGs, so both must have been
            // shown.
            Assert.Contains("32x24", sizes);
            Assert.Contains("48x32", sizes);
        }


        [Fact]
        public void UdpTestConnectsStreamsAndSendsItsButtonsCommands()
        {
            using (var train = new Train())
            using (var app = new App("UdpTest", null, false, TrainHost))
            {
                // On start the app must have sent one driver-camera command and one transfer
                // start.
                app.Do("wait 0.5");
                Assert.Equal(1, train.Count(UdpHelper.CmdChangeDriverCamera));
                Assert.Equal(1, train.Count(UdpHelper.CmdTransferStart));
                AssertShowsBothFrames(app, () => App.Picture("Image"));

                app.Do("tap CameraA", "tap CameraB", "wait 0.2");
                Assert.Equal(2, train.Count(UdpHelper.CmdChangeDriverCamera));
                Assert.Equal(1, train.Count(UdpHelper.CmdChangeAudienceCamera));

                // Stop must send one transfer stop, after which the picture keeps the same byte
                // array for 0.6 s.
                app.Do("tap Stop", "wait 0.4");
                Assert.Equal(1, train.Count(UdpHelper.CmdTransferStop));
                byte[] last = App.Picture("Image").EncodedBytes;
                app.Do("wait 0.6");
                Assert.Same(last, App.Picture("Image").EncodedBytes);

                app.Do("tap Start", "wait 0.6");
                Assert.Equal(2, train.Count(UdpHelper.CmdTransferStart));
                Assert.NotSame(last, App.Picture("Image").EncodedBytes);

                // The callback is checked with no wait, so StopRecieve must call it before
                // returning.
                bool stopped = false;
                UdpHelper.Instance.StopRecieve(() => stopped = true, null);
                Assert.True(stopped);
            }
        }

        [Fact]
        public void LeavingTheScreenStopsTheFrameReceiver()
        {
            using (var train = new Train())
            using (var app = new App("UdpTest", null, false, TrainHost))
            {
                app.Do("wait 0.5");
                // The receiver is held across the scene load so its last frame can still be read
                // after the screen is gone.
                var receiver = UnityEngine.Object.FindObjectOfType<goUdpReceive>();
                Assert.NotNull(receiver.GetJpgData(false));

                // The train goes on streaming: nothing told it to stop.
                UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Howto);
                // The receiver's data must stop changing within 0.2 s even though the train keeps
                // sending.
                app.Do("wait 0.2");
                byte[] last = receiver.GetJpgData(false);
                app.Do("wait 0.6");
                Assert.Same(last, receiver.GetJpgData(false));
            }
        }

        [Fact]
        public void UdpHelperRefusesASecondConnectDropsCommandsWhileDisconnectedAndConnectsAgain()
        {
            using (var train = new Train())
            using (var app = new App("UdpTest", null, false, TrainHost))
            {
                app.Do("wait 0.5");
                Exception error = null;
                // A second Connect while receiving must fail through the error callback with an
                // illegal-state exception that names the current state.
                UdpHelper.Instance.Connect(null, e => error = e);
                Assert.IsType<UdpHelperState.UdpHelperIllegalStateException>(error);
                Assert.Equal("current state is RecievingState", error.Message);

                // Clears the counts so only commands sent from here on are checked.
                train.Clear();
                bool disconnected = false;
                UdpHelper.Instance.Disconnect(() => disconnected = true, null);
                // Sent right after Disconnect, so this gear command must be dropped and never
                // reach the train.
                UdpHelper.Instance.SendCmd(UdpHelper.CmdGearFast);
                app.Do("wait 0.3");
                Assert.True(disconnected);
                // Disconnecting sends one gear stop and no transfer stop.
                Assert.Equal(1, train.Count(UdpHelper.CmdGearStop));
                Assert.Equal(0, train.Count(UdpHelper.CmdTransferStop));
                Assert.Equal(0, train.Count(UdpHelper.CmdGearFast));

                bool connected = false;
                UdpHelper.Instance.Connect(() => connected = true, null);
                app.Do("wait 0.3");
                Assert.True(connected);
                // Reconnecting sends the opening driver-camera command again.
                Assert.Equal(1, train.Count(UdpHelper.CmdChangeDriverCamera));
            }
        }

        [Fact]
        public void WithTheMasconOptionOnGearCommandsGoOutTenTimes()
        {
            using (var train = new Train())
            using (var app = new App("UdpTest", null, false, TrainHost))
            {
                app.Do("wait 0.5");
                // Starting the screen sends one gear stop, and with the switch still off it goes
                // out only once.
                Assert.Equal(1, train.Count(UdpHelper.CmdGearStop));

                // With the mascon switch on, a single SendCmd must reach the train ten times.
                PlayerData.Instance.SetSwitch(PlayerData.MasconMode, PlayerData.SwitchSelect.ON);
                UdpHelper.Instance.SendCmd(UdpHelper.CmdGearFast);
                app.Do("tap CameraB", "wait 1.5");
                DateTime[] sent = train.Times(UdpHelper.CmdGearFast);
                Assert.Equal(10, sent.Length);
                // Ten sends leave nine gaps; a span of 0.85 to 1.4 s with each gap above 0.06 s
                // fits sends about 0.1 s apart.
                Assert.InRange((sent.Last() - sent.First()).TotalSeconds, 0.85, 1.4);
                Assert.True(sent.Zip(sent.Skip(1), (x, y) => (y - x).TotalSeconds).Min() > 0.06);
                // CameraB is tapped while the repeats run and still sends its command once, so the
                // repeats do not hold other commands back.
                Assert.Equal(1, train.Count(UdpHelper.CmdChangeAudienceCamera));
            }
        }

        [Fact]
        public void DrivingShowsTheTrainsFramesAndItsCockpitButtonsWork()
        {
            using (var train = new Train())
            using (var app = new App("Driving", null, false, TrainHost))
            {
                app.Do("wait 0.3");
                string shown = app.Show();
                foreach (string part in new[] { "MainCamera", "UdpMngObj", "bg_image", "cockpit_Canvas", "time_text" }) Assert.Contains(part, shown);
                // The light and weather images must be absent until their buttons are tapped.
                Assert.DoesNotContain("light00_image", shown);
                Assert.DoesNotContain("eft_image", shown);
                Assert.Matches(new Regex("time_text \"\\d\\d:\\d\\d:\\d\\d\""), shown);

                var scene = goDrivingScene.Instance;
                Assert.NotNull(App.Field<TextAsset>(scene, "_jpgHeader"));
                // The transfer is started by hand through the scene's own UdpSend on the transfer
                // command port before frames are checked.
                scene.UdpSend.Send(UdpHelper.CmdTransferStart, UdpHelper.TransferCmdPort);
                app.Do("wait 0.3");
                // The texture is fetched once, so this same texture object must change size as
                // frames arrive.
                Texture2D bg = App.Find("bg_image").GetComponent<Image>().sprite.texture;
                AssertShowsBothFrames(app, () => bg);

                app.Do("tap light_button");
                Assert.Contains("light01_image", app.Show());
                app.Do("tap light_button");
                Assert.DoesNotContain("light00_image", app.Show());

                app.Do("tap camera_button");
                // _cameraType is private, so it is read by reflection through App.Field.
                Assert.Equal("Audience", App.Field<object>(scene, "_cameraType").ToString());

                // The zone button sets the clock to 08:00:00, and the clock must then advance one
                // second for each second of app time.
                app.Do("tap zone_button", "wait 0.1");
                Assert.Contains("time_text \"08:00:00\"", app.Show());
                app.Do("wait 1");
                Assert.Contains("time_text \"08:00:01\"", app.Show());

                app.Do("tap weather_button");
                Assert.Contains("eft_image", app.Show());
                app.Do("tap weather_button");
                Assert.DoesNotContain("eft_image", app.Show());

                // Snapping and then quitting must print nothing that contains Exception.
                app.Do("tap snap_button", "wait 0.1", "quit");
                Assert.False(app.Printed("Exception"));
            }
        }

        [Fact]
        public void UdpPacketJoinsAFramesPacketsAndDropsABrokenOne()
        {
            // 2500 bytes fill two 1024-byte payloads and part of a third, which makes three
            // packets of 1028 bytes.
            byte[] jpeg = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            List<byte[]> packets = TrainDevice.Packetize(jpeg);
            var packet = new UdpPacket();

            Assert.Null(packet.setPacket(packets[0], 1028));
            Assert.Null(packet.setPacket(packets[1], 1028));
            byte[] frame = packet.setPacket(packets[2], 1028);
            // The joined frame keeps whole payloads: 3 * 1024 = 3072 bytes, with the JPEG in the
            // first 2500.
            Assert.Equal(3 * 1024, frame.Length);
            Assert.Equal(jpeg, frame.Take(jpeg.Length));

            // A lost middle packet breaks the frame, up to its end.
            Assert.Null(packet.setPacket(packets[0], 1028));
            // Packet 2 arriving straight after packet 0, with packet 1 skipped, gives a one-byte
            // array rather than a frame.
            Assert.Single(packet.setPacket(packets[2], 1028));

            // A frame whose end was lost gives way to the next one.
            byte[] other = TrainDevice.Packetize(new byte[] { 0xFF, 0xD8 })[0];
            packet.setPacket(packets[0], 1028);
            packet.setPacket(packets[1], 1028);
            // A new frame's first packet, arriving after packets 0 and 1, drops the unfinished
            // frame and starts over.
            Assert.Null(packet.setPacket(other, 1028));
            frame = packet.setPacket(TrainDevice.Packetize(new byte[] { 0xFF, 0xD8 })[1], 1028);
            // Even a 2-byte JPEG comes back as two 1024-byte payloads, with its bytes first and
            // zeros after.
            Assert.Equal(2 * 1024, frame.Length);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0 }, frame.Take(3));

            // Cloned so packets[0] stays unchanged; with the byte at index 1024 zeroed, setPacket
            // returns a one-byte array.
            var noMark = (byte[])packets[0].Clone();
            noMark[1024] = 0;
            Assert.Single(packet.setPacket(noMark, 1028));
        }
    }
}
