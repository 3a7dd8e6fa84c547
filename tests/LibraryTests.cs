using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenveNor;
using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.Container;
using mivevio.reader.api;
using mivevio.reader.api.Apdu;
using mivevio.reader.api.Apdu.Commands;
using mivevio.reader.api.App;
using mivevio.reader.api.App.Helpers;
using mivevio.reader.api.Data;
using mivevio.reader.api.Model;
using Event = mivevio.reader.api.Model.Event;
using Xunit;

namespace Tests
{
    public class DataConverterTests
    {
        [Fact]
        public void NumbersAreBigEndian()
        {
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03, 0x04 }, DataConverter.UIntToBytes(0x01020304));
            int p = 0;
            Assert.Equal(0x0102u, DataConverter.BytesToUShort(new byte[] { 0x01, 0x02 }, ref p));
            Assert.Equal(2, p);
        }

        [Fact]
        public void MStringCarriesItsLength()
        {
            var bytes = DataConverter.MStringToBytes("Abc");
            Assert.Equal(new byte[] { 3, (byte)'A', (byte)'b', (byte)'c' }, bytes);
            int p = 0;
            Assert.Equal("Abc", DataConverter.BytesToMString(bytes, ref p));
            Assert.Equal(4, p);
        }

        [Fact]
        public void DateRoundTrips()
        {
            var d = new DateTime(2024, 2, 29, 13, 14, 15);
            var bytes = DataConverter.DateTimeToBytes(d);
            Assert.Equal(DataConverter.StringToByteArrayFastest("07E8021D0D0E0F"), bytes);
            Assert.Equal(d, DataConverter.BytesToDateTime(bytes));
        }

        [Fact]
        public void ThousandthsAreWrittenAsScaledShorts()
        {
            Assert.Equal(1.5, DataConverter.BytesToDoubleShortD(DataConverter.DoubleToBytesShortD(1.5)));
            Assert.Equal(new[] { 1.25, -2.5 }, DataConverter.BytesToDoubleShortD2(DataConverter.Double2ToBytesShortD(1.25, -2.5)));
            Assert.Equal(new[] { 0.5, 3.125 }, DataConverter.BytesToDoubleShortDANZ2(DataConverter.Double2ToBytesShortDANZ(new List<double> { 0.5, 3.125 })));
        }

        [Fact]
        public void ProtRoundTripsFlaggedFields()
        {
            var date = new DateTime(2024, 2, 29, 13, 14, 15);
            var prot = new Prot(new byte[3]) { Command = 0x1234, Flags = ProtFlags.Date | ProtFlags.Gps | ProtFlags.GpsDirection | ProtFlags.Id | ProtFlags.UserId | ProtFlags.ItemId, Date = date, Lat = 53.55, Lng = 9.99, Speed = 80, Direction = 270, Id = 7, Uid = 8, Iid = 9, Data = new byte[] { 0xAA } };
            var back = new Prot(prot.GetSendData());
            Assert.Equal(0x1234, back.Command);
            Assert.Equal(date, back.Date);
            Assert.Equal(53.55, back.Lat, 5);
            Assert.Equal(9.99, back.Lng, 5);
            Assert.Equal(80, back.Speed);
            Assert.Equal(270, back.Direction);
            Assert.Equal(7u, back.Id);
            Assert.Equal(8u, back.Uid);
            Assert.Equal(9u, back.Iid);
            Assert.Equal(new byte[] { 0xAA }, back.Data);
        }
    }

    public class TachoTests
    {
        [Fact]
        public void TransferFramesBackToBackAndSplit()
        {
            var a = new TransferConainter(CommandCode.LoginAck, new byte[] { 1, 2, 3 }).GetBytes();
            var b = new TransferConainter(CommandCode.ClientReport, new byte[] { 4 }).GetBytes();
            var stream = a.Concat(b).ToArray();
            int p = 0;
            var f1 = new TransferConainter(stream, ref p);
            var f2 = new TransferConainter(stream, ref p);
            Assert.Equal(CommandCode.LoginAck, f1.Command);
            Assert.Equal(new byte[] { 1, 2, 3 }, f1.Data);
            Assert.Equal(CommandCode.ClientReport, f2.Command);
            Assert.Equal(stream.Length, p);
            // a frame cut short is refused rather than read past its end
            int q = 0;
            Assert.Throws<ArgumentException>(() => new TransferConainter(a.Take(6).ToArray(), ref q));
        }

        [Fact]
        public void LoginAckRoundTrips()
        {
            int empty = 0;
            // umlauts: the length prefixes count characters, so each must be one byte
            var ack = new LoginAck(new byte[0], ref empty) { Mid = 5, Uid = 6, MN = "Firma", N1 = "Jürgen", N2 = "Müller", Email = "m@x.de", RefNo = "R1", AllowT2W = true };
            int p = 0;
            var data = ack.GetSendData();
            var back = new LoginAck(data, ref p);
            Assert.Equal(data.Length, p);
            Assert.Equal("Jürgen", back.N1);
            Assert.Equal("Müller", back.N2);
            Assert.Equal(6u, back.Uid);
            Assert.True(back.AllowT2W);
            Assert.False(back.AnyVehicle);
        }

        [Fact]
        public void VehicleConvertsBetweenFormats()
        {
            var old = new FenveNor.Tacho.Commands.Vehicle
            {
                Id = 3, Name = "", Number = "HH-AB 1", DriverNumber = "DF1", CoDriverNumber = "", LastRead = DateTime.MinValue,
                VFlags = VehicleFlag.RemTacho | VehicleFlag.Driver | VehicleFlag.AuthIgnited | VehicleFlag.Power | VehicleFlag.Ignition | VehicleFlag.AnotherFlagset,
                VSetFlags = VehicleSetFlag.RemTacho | VehicleSetFlag.DigiTacho,
                VFlags1 = VehicleFlag1.DriverAllowWarning | VehicleFlag1.CoDriverAllowWarning
            };
            var now = FenveNor.Tacho.NCommands.Vehicle.From(old);
            Assert.Null(now.Name);
            Assert.Equal("HH-AB 1", now.Number);
            Assert.Equal(new[] { "unit.tacho.online", "tacho.online", "tacho.digital" }, now.features);
            Assert.Equal(new[] { "auth.onignition", "power", "ignition", "driver.warn", "codriver.warn" }, now.states);
            var back = now.ToOld();
            Assert.Equal("", back.Name);
            Assert.Equal(3u, back.Id);
            Assert.Equal(old.VFlags, back.VFlags);
            Assert.Equal(old.VSetFlags, back.VSetFlags);
            Assert.Equal(old.VFlags1, back.VFlags1);
        }
    }

    public class ReaderApiTests
    {
        [Fact]
        public void TransferdataReassemblesAFrameAndKeepsTheRest()
        {
            var payload = Encoding.UTF8.GetBytes("{\"event\":\"ping.reader\"}");
            var frame = Transferdata.BuildFrame(payload);
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, (byte)payload.Length }, frame.Take(6).ToArray());
            var td = new Transferdata();
            Assert.False(td.AppendData(frame.Take(4).ToArray()));
            Assert.True(td.AppendData(frame.Skip(4).Concat(new byte[] { 0, 0 }).ToArray()));
            Assert.Equal(payload, td.GetRawData());
            Assert.Equal(new byte[] { 0, 0 }, td.overhang_data);
        }

        [Fact]
        public void EventAndLoginThroughJson()
        {
            var login = new Login { index = "r1", type = "pcsc", authtoken = "tok" };
            var ev = new Event { @event = "login", data = JsonHelper.SerializeObjectAsMinJsonString(login), base64data = new byte[] { 1, 2 } };
            var json = JsonHelper.SerializeObjectAsMinJsonString(ev);
            Assert.Contains("\"base64data\":\"AQI=\"", json);
            Assert.DoesNotContain("reference", json);
            var back = json.DeserializeToClass<Event>();
            Assert.Equal("login", back.@event);
            Assert.Equal("tok", back.data.DeserializeToClass<Login>().authtoken);
        }

        [Fact]
        public void CLArgumentsForms()
        {
            var args = new CLArguments(new[] { "-appdatapath=/tmp/x", "/port:15001", "-runasservice", "1" });
            Assert.Equal("/tmp/x", args["appdatapath"]);
            Assert.Equal("15001", args["port"]);
            Assert.Equal("1", args["runasservice"]);
            Assert.Null(args["missing"]);
        }

        [Fact]
        public void ConfigurationFileIsRead()
        {
            bool ok = false;
            var cfg = Configuration.ConfigFileDeSerialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "config.json"), ref ok);
            Assert.True(ok);
            Assert.Equal("pcsc", cfg.fortype);
            Assert.Equal(15001u, cfg.connections.tcpsocket.port);
            Assert.Equal("readertoken", cfg.connections.tcpsocket.auth_token);
            ok = true;
            Configuration.ConfigFileDeSerialize("/nonexistent/config.json", ref ok);
            Assert.False(ok);
        }

        [Fact]
        public void ApduBytes()
        {
            var sel = new SelectCommand(SelectCommand.SelectionMode.SelectByDfName, SelectCommand.FileOccurrence.First, SelectCommand.FileControlInformation.NoResponseData, "TACHO");
            Assert.Equal(new byte[] { 0x00, 0xA4, 0x04, 0x0C, 0x06, 0xFF, 0x54, 0x41, 0x43, 0x48, 0x4F }, sel.BinaryCommand);
            var rb = new ReadBinaryCommand(0);
            rb.P1P2 = 0x0123;
            Assert.Equal(new byte[] { 0x00, 0xB0, 0x01, 0x23, 0x00 }, rb.BinaryCommand);
            Assert.Equal(new byte[] { 0x00, 0x2A, 0x9E, 0x9A, 0x80 }, new CommandApdu(0x00, 0x2A, 0x9E, 0x9A, 0x80).BinaryCommand);
            Assert.Equal(new byte[] { 0x00, 0xA4, 0x02, 0x0C, 0x02, 0x05, 0x01 }, SmartCardApduBuilder.GetSelectFileCommand(new byte[] { 0x05, 0x01 }).ToCommandApdu().BinaryCommand);
            var wire = "{\"cla\":0,\"ins\":176,\"p1p2\":291,\"usep1p2\":true,\"le\":256,\"usele\":true}".DeserializeToClass<SmartCardApduCommand>();
            Assert.Equal(new byte[] { 0x00, 0xB0, 0x01, 0x23, 0x00 }, wire.ToCommandApdu().BinaryCommand);
        }

        [Fact]
        public void ResponseApduSplitsDataAndStatus()
        {
            var r = new ResponseApdu(new byte[] { 0x11, 0x22, 0x90, 0x00, 0xEE }, 4);
            Assert.True(r.IsValid);
            Assert.Equal(0x9000, r.StatusWord);
            Assert.Equal(new byte[] { 0x11, 0x22 }, r.GetData());
            Assert.Equal(4, r.FullApdu.Length);
            var e = new ResponseApdu(new byte[] { 0x6A, 0x82 }, 2);
            Assert.False(e.HasData);
            Assert.Equal(0x6A82, e.StatusWord);
            Assert.False(new ResponseApdu(new byte[2], 1).IsValid);
        }
    }
}
