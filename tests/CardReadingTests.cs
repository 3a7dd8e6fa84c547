using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using nav.DDD.Parser;
using Newtonsoft.Json;
using PelnoNex.Service.Config;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reader service, PelnoNex service and backend stand-in together, as the README starts them,
    /// with card images in stand-in readers bound to a profile.
    /// </summary>
    public class CardReadingTests : IDisposable
    {
        readonly ServiceProcess service = new ServiceProcess();
        readonly string readers = Path.Combine(Path.GetTempPath(), "readers-" + Guid.NewGuid().ToString("N"));
        readonly string storage = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        readonly List<Process> processes = new List<Process>();
        readonly StringBuilder backendOutput = new StringBuilder();

        Process Run(string exe, string args, Dictionary<string, string> env = null)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (var kv in env ?? new Dictionary<string, string>()) info.EnvironmentVariables[kv.Key] = kv.Value;
            var p = Process.Start(info);
            p.OutputDataReceived += (s, e) => { lock (backendOutput) backendOutput.AppendLine(e.Data); };
            p.BeginOutputReadLine();
            processes.Add(p);
            return p;
        }

        public void Dispose()
        {
            foreach (var p in processes) { try { p.StandardInput.WriteLine("exit"); if (!p.WaitForExit(10000)) p.Kill(); } catch (InvalidOperationException) { } }
            service.Dispose();
        }

        static string Key(string reader) { return "r1.pcsc.0-" + reader + "|PCSC stand-in"; }

        /// <summary>
        /// The content of a data file (block type 0) in a card image.
        /// </summary>
        static byte[] Block(byte[] image, int fid)
        {
            int p = 0;
            while (true)
            {
                int f = (image[p] << 8) | image[p + 1], len = (image[p + 3] << 8) | image[p + 4];
                if (f == fid && image[p + 2] == 0) return image.Skip(p + 5).Take(len).ToArray();
                p += 5 + len;
            }
        }

        [Fact]
        public void CardsAreDownloadedUploadedAndIdentified()
        {
            var cards = new Dictionary<string, string> { { "Driver", "driver_card_g1.ddd" }, { "Workshop", "workshop_card_g2.ddd" }, { "Company", "company_card_g1.ddd" } };
            foreach (var c in cards)
            {
                Directory.CreateDirectory(Path.Combine(readers, c.Key));
                File.Copy(DDDTests.Data(c.Value), Path.Combine(readers, c.Key, "card.ddd"));
            }
            int backendPort = ServiceProcess.FreePort(), readerPort = ServiceProcess.FreePort();
            var users = Path.Combine(storage + ".json");
            File.WriteAllText(users, "[{\"user\":\"max@1000\",\"password\":\"secret\",\"n1\":\"Max\"}]");
            Run("TachoServer.exe", backendPort + " " + users + " " + storage);
            service.WriteConfig("general.json", new GeneralConfig { set_date = DateTime.Now, readers = cards.Keys.ToDictionary(Key, r => new ReaderConfig { name = r, idx = Key(r), instanz = "p1" }) });
            service.WriteConfig("profiles.json", new Dictionary<string, InstanzConfig> { { "p1", new InstanzConfig { pid = "p1", name = "Profil 1", login_usr = "max", login_pw = "secret", login_mno = "1000", Archiv = true } } });
            service.Start("-clientwebsocket=ws://127.0.0.1:" + backendPort + "/mivevio/", "-remotereaderserverport=" + readerPort, "-disableremoteserver=1");
            var readerData = Path.Combine(Path.GetTempPath(), "r-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(readerData);
            File.WriteAllText(Path.Combine(readerData, "config.json"), "{\"active\":true,\"fortype\":\"pcsc\",\"id\":\"r1\",\"connections\":{\"tcpsocket\":{\"active\":true,\"iporhostname\":\"127.0.0.1\",\"port\":" + readerPort + ",\"auth_token\":\"readertoken\"}}}");
            long started = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Run("mivevio.reader.pcsc.exe", "-runasservice 1 -appdatapath=" + readerData + "/", new Dictionary<string, string> { { "PCSC_STANDIN_DIR", readers } });

            var uploaded = Path.Combine(storage, "max@1000");
            StandIn.Wait(() => Directory.Exists(uploaded) && Directory.GetFiles(uploaded).Length >= 2, 90);
            var parser = new DDDParser();
            parser.ParseFile(Directory.GetFiles(uploaded).Single(f => f.Contains("DF00001234567801")), false, false, true);
            Assert.Equal("DF00001234567801", parser.cardUnitClass.ef_identification.cardIdentification.cardNumber.ToString());
            Assert.Equal("Mustermann", parser.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderName.holderSurname.ToString());
            // the second-generation workshop card
            parser.ParseFile(Directory.GetFiles(uploaded).Single(f => f.Contains("DW00000000042001")), false, false, true);
            Assert.Equal(2, parser.cardUnitClass.ef_application_identification.cardGeneration);
            Assert.True(Directory.Exists(service.DataDir + "data/Archiv/CARD/DF00001234567801"));
            // the download time goes back to the driver card's EF_Card_Download, counted in UTC
            Func<long> downloadTime = () => FenveNor.DataConverter.BytesToUInt(Block(File.ReadAllBytes(Path.Combine(readers, "Driver", "card.ddd")), 0x050E));
            StandIn.Wait(() => downloadTime() >= started, 20);
            Assert.InRange(downloadTime(), started, DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            // the company card is identified by the hash of its chip files and type, which its
            // reader state carries to the backend
            var image = File.ReadAllBytes(DDDTests.Data("company_card_g1.ddd"));
            Func<int, string> hex = fid => BitConverter.ToString(Block(image, fid)).Replace("-", "");
            string hash;
            using (var sha1 = SHA1.Create()) hash = BitConverter.ToString(sha1.ComputeHash(Encoding.ASCII.GetBytes(hex(0x0005) + hex(0x0002) + "4"))).Replace("-", "");
            StandIn.Wait(() => { lock (backendOutput) return backendOutput.ToString().Contains("\"hash\":\"" + hash + "\""); }, 30);

            // the first-generation company card's identification comes from a session the backend
            // relays, once the session has read its EF_Identification
            foreach (var apdu in new[] { "00A4040C06FF544143484F", "00A4020C020520", "00B000008B" })
                processes[0].StandardInput.WriteLine("card apdu " + apdu);
            var idents = service.DataDir + "config/cardidents.json";
            StandIn.Wait(() => File.Exists(idents) && File.ReadAllText(idents).Contains(hash), 30);
            StandIn.Wait(() => { lock (backendOutput) return backendOutput.ToString().Contains("\"Number\":\"D000001234567001\""); }, 10);
        }
    }
}
