/*
 * Tests the file-transfer code by playing the device on this machine. ZModem frames are built byte
 * by byte into memory streams and fed straight into a parser that is wired to a receiver. Dial-up
 * transfers run over a loopback TCP pair, and a one-shot HTTPS listener stands in for a device's
 * web service. Each test gets a fresh temporary directory, which receives the files and is removed
 * afterwards. The patient demographic tests swap in a recording transport, or a fake service at a
 * reflected-in address, so that they can run past the licence check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RALBEREN.Communications.RALBERENModem;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Transfer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Transfers from devices; each test plays the device on this machine (loopback sockets,
    /// streams of bytes). The licence-checked entry points are only shown to refuse.
    /// </summary>
    public class RALBERENTests : IDisposable
    {
        /// <summary>
        /// Per-instance scratch directory with a GUID in its name. xUnit builds a new class
        /// instance for every test, so no two tests share received files.
        /// </summary>
        private readonly string _dir;

        public RALBERENTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "RALBERENTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Deletes recursively. An IOException is swallowed so that a file still held open
            // cannot fail the test run.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        #region ZModem receive

        private const byte ZDLE = 0x18;

        /// <summary>
        /// CRC-16 with polynomial 0x1021, initial value zero, processed most significant bit first.
        /// Each byte is xored into the high half and then shifted out eight times.
        /// </summary>
        private static ushort Crc16(IEnumerable<byte> bytes)
        {
            ushort crc = 0;
            foreach (byte b in bytes)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }

        private static void Escaped(Stream s, byte b)
        {
            // Masking with 0x7F catches 0x10, 0x11 and 0x13 with the high bit either set or clear,
            // so 0x90, 0x91 and 0x93 are escaped too. ZDLE itself is only matched exactly.
            if (b == ZDLE || (b & 0x7F) == 0x10 || (b & 0x7F) == 0x11 || (b & 0x7F) == 0x13)
            {
                s.WriteByte(ZDLE);
                // An escaped byte goes out as ZDLE followed by the byte xored with 0x40. For
                // example, 0x11 is sent as 0x18 0x51.
                s.WriteByte((byte)(b ^ 0x40));
            }
            else
            {
                s.WriteByte(b);
            }
        }

        /// <summary>A binary (CRC-16) header, as a sending device writes it.</summary>
        private static void BinHeader(Stream s, ZModemParser.FrameType type, uint pos)
        {
            // Frame type followed by the position in little-endian order. Position 1024 gives the
            // bytes type, 00, 04, 00, 00.
            byte[] h = { (byte)type, (byte)pos, (byte)(pos >> 8), (byte)(pos >> 16), (byte)(pos >> 24) };
            ushort crc = Crc16(h);
            // The lead-in '*' ZDLE 'A' is written unescaped. Only the five header bytes and the
            // CRC pass through Escaped.
            s.WriteByte((byte)'*'); s.WriteByte(ZDLE); s.WriteByte((byte)'A');
            // The CRC follows the header high byte first, which is the reverse of the position's
            // byte order.
            foreach (byte b in h.Concat(new[] { (byte)(crc >> 8), (byte)crc }))
                Escaped(s, b);
        }

        private static void Subpacket(Stream s, byte[] data, ZModemParser.FrameEndType end, bool corrupt = false)
        {
            foreach (byte b in data)
                Escaped(s, b);
            // The frame-end marker is ZDLE plus the end type, both written raw. The receiver must
            // see them unescaped to find where the data stops.
            s.WriteByte(ZDLE);
            s.WriteByte((byte)end);
            // The CRC covers the data and the end-type byte, but not the ZDLE before it.
            ushort crc = Crc16(data.Concat(new[] { (byte)end }));
            // Flipping the lowest CRC bit leaves the data intact but guarantees a CRC mismatch.
            // This gives the tests a block the receiver must reject.
            if (corrupt) crc ^= 1;
            Escaped(s, (byte)(crc >> 8));
            Escaped(s, (byte)crc);
        }

        private static byte[] Payload(int length)
        {
            var data = new byte[length];
            // A fixed seed makes the payload identical on every run, so a failure can be
            // reproduced.
            new Random(7).NextBytes(data);
            // every byte that must be escaped on the line
            new byte[] { 0x18, 0x10, 0x11, 0x13, 0x90, 0x91, 0x93, 0x7F, 0xFF, 0x2A }.CopyTo(data, 3);
            return data;
        }

        /// <summary>The link as ZModemReceiveSession wires it: parser into receiver, replies out.</summary>
        private (ZModemParser parser, RALBERENModemReceiver receiver, List<byte[]> replies) Link()
        {
            // The event wiring must be done before any bytes are fed. The parser raises these
            // events synchronously from AddByte, so replies and file writes happen during Feed.
            var parser = new ZModemParser();
            var receiver = new RALBERENModemReceiver();
            var replies = new List<byte[]>();
            parser.DataBlockReceived += receiver.DataBlockReceived;
            parser.DataBlockCRCError += receiver.DataBlockError;
            parser.FrameHeaderReceived += receiver.FrameHeaderReceived;
            parser.FrameHeaderCRCError += receiver.FrameHeaderError;
            receiver.ReceivedFilePath = _dir;
            receiver.ResetTimeout = 60000;
            // Each header the receiver sends back is captured in order, so a test can check the
            // whole reply sequence.
            receiver.SendFrameHeader += replies.Add;
            parser.RunState = ZModemParser.ParserControl.AutomaticReceiver;
            receiver.Run = true;
            return (parser, receiver, replies);
        }

        /// <summary>
        /// Feeds the finished line one byte at a time, the way bytes arrive from a port. Framing is
        /// never aligned to a call boundary.
        /// </summary>
        private static void Feed(ZModemParser parser, MemoryStream stream)
        {
            foreach (byte b in stream.ToArray())
                parser.AddByte(b);
        }

        private static string Text(IEnumerable<byte[]> replies)
        {
            // Reads each reply as a hex header: 4 leading bytes are skipped and 10 hex digits are
            // kept, giving type then four position bytes. For example, "0900040000" is type 09
            // with position bytes 00 04 00 00, which is 1024.
            return string.Join("|", replies.Select(r => Encoding.ASCII.GetString(r.Skip(4).Take(10).ToArray())));
        }

        [Fact]
        public void ZModemReceiveWritesTheFileTheDeviceSends()
        {
            var (parser, receiver, replies) = Link();
            var received = new List<RALBERENModemReceiver.TransferStats>();
            receiver.FileReceived += received.Add;
            // 1524 bytes, so the data spans one full 1024-byte subpacket and a 500-byte tail.
            byte[] data = Payload(1024 + 500);
            var line = new MemoryStream();
            // The opening ZRQINIT is sent as a hex header, while the rest are binary. This shows
            // that the parser accepts both forms in one session.
            byte[] init = ZModemParser.GetHexFrameHeader(ZModemParser.FrameType.ZRQINIT, 0, 0, 0, 0);
            line.Write(init, 0, init.Length);
            BinHeader(line, ZModemParser.FrameType.ZFILE, 0);
            // The ZFILE subpacket holds the name and the decimal size, each ended by a NUL byte.
            // ZCRCW ends it.
            Subpacket(line, Encoding.ASCII.GetBytes("rec.zol\0" + data.Length + "\0"), ZModemParser.FrameEndType.ZCRCW);
            BinHeader(line, ZModemParser.FrameType.ZDATA, 0);
            // ZCRCG lets the data continue without a reply, and ZCRCE ends the frame. The
            // receiver's output file is built from the two subpackets in order.
            Subpacket(line, data.Take(1024).ToArray(), ZModemParser.FrameEndType.ZCRCG);
            Subpacket(line, data.Skip(1024).ToArray(), ZModemParser.FrameEndType.ZCRCE);
            // The ZEOF position equals the total length, so the receiver treats the file as
            // complete.
            BinHeader(line, ZModemParser.FrameType.ZEOF, (uint)data.Length);
            BinHeader(line, ZModemParser.FrameType.ZFIN, 0);

            Feed(parser, line);

            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_dir, "rec.zol")));
            Assert.Equal(Path.Combine(_dir, "rec.zol"), Assert.Single(received).FileName);
            Assert.True(received[0].Completed);
            // ZRINIT, ZRPOS at 0, ZRINIT after ZEOF, ZFIN
            Assert.Equal("0100000000|0900000000|0100000000|0800000000", Text(replies));
            // After ZFIN the receiver returns to Idle, ready for another session.
            Assert.Equal(RALBERENModemReceiver.ReceiverState.Idle, receiver.CurrentState);
        }

        [Fact]
        public void ZModemBadBlockAsksTheDeviceToResendFromTheLastGoodByte()
        {
            var (parser, receiver, replies) = Link();
            byte[] data = Payload(1024 + 10);
            var line = new MemoryStream();
            // Here ZRQINIT is a binary header, unlike the previous test.
            BinHeader(line, ZModemParser.FrameType.ZRQINIT, 0);
            BinHeader(line, ZModemParser.FrameType.ZFILE, 0);
            Subpacket(line, Encoding.ASCII.GetBytes("bad.zol\0" + data.Length + "\0"), ZModemParser.FrameEndType.ZCRCW);
            BinHeader(line, ZModemParser.FrameType.ZDATA, 0);
            Subpacket(line, data.Take(1024).ToArray(), ZModemParser.FrameEndType.ZCRCG);
            // The first 1024 bytes pass their CRC and only the tail fails. The resend position
            // therefore lands exactly on the subpacket boundary.
            Subpacket(line, data.Skip(1024).ToArray(), ZModemParser.FrameEndType.ZCRCE, corrupt: true);
            Feed(parser, line);

            // The receiver waits for the sender to reposition. Data arriving before a matching
            // ZDATA would not be written.
            Assert.Equal(RALBERENModemReceiver.ReceiverState.FlushAndReposition, receiver.CurrentState);
            Assert.EndsWith("0900040000", Text(replies)); // ZRPOS 1024

            line = new MemoryStream();
            // The sender resumes with ZDATA at 1024, matching the ZRPOS it was sent. The good
            // first block is kept, and only the tail is resent.
            BinHeader(line, ZModemParser.FrameType.ZDATA, 1024);
            Subpacket(line, data.Skip(1024).ToArray(), ZModemParser.FrameEndType.ZCRCE);
            BinHeader(line, ZModemParser.FrameType.ZEOF, (uint)data.Length);
            Feed(parser, line);

            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_dir, "bad.zol")));
            // Depending on whether the transfer has been closed yet, its stats sit in LastTransfer
            // or CurrentTransfer. Either way, exactly one bad block must have been counted.
            Assert.Equal(1, receiver.LastTransfer == null ? receiver.CurrentTransfer.BadDataBlocksReceived : receiver.LastTransfer.BadDataBlocksReceived);
        }

        [Fact]
        public void ZModemFileThatStartsWithLineEndsIsReceivedWhole()
        {
            var (parser, receiver, replies) = Link();
            // The file starts with LF, CR and CR with its high bit set, so the receiver must not
            // treat leading line-end bytes as line noise.
            byte[] data = { 0x0A, 0x0D, 0x8D, 1, 2, 3 };
            var line = new MemoryStream();
            BinHeader(line, ZModemParser.FrameType.ZRQINIT, 0);
            BinHeader(line, ZModemParser.FrameType.ZFILE, 0);
            // The size as standard senders write it: followed by modification time and mode.
            Subpacket(line, Encoding.ASCII.GetBytes("lf.zol\0" + data.Length + " 14712345670 100644\0"), ZModemParser.FrameEndType.ZCRCW);
            BinHeader(line, ZModemParser.FrameType.ZDATA, 0);
            Subpacket(line, data, ZModemParser.FrameEndType.ZCRCE);
            BinHeader(line, ZModemParser.FrameType.ZEOF, (uint)data.Length);
            Feed(parser, line);

            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_dir, "lf.zol")));
        }

        #endregion

        #region Dial-up (ZDR) server

        private static (Socket server, TcpClient device) Connect()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint for the
            // client to dial.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var device = new TcpClient();
            device.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            // A single connection is accepted, and the listener is then stopped. The returned
            // socket stays open and belongs to the handler under test.
            Socket server = listener.AcceptSocket();
            listener.Stop();
            return (server, device);
        }

        private static byte[] ReadReply(NetworkStream stream)
        {
            // The 20-second timeout makes a server that never answers fail the test instead of
            // hanging it.
            stream.ReadTimeout = 20000;
            var reply = new byte[ZdrResponse.HeaderSize];
            int read = 0;
            // Loops because one Read may return part of the header. If the peer closes first, the
            // loop ends early and the rest of the array stays zero.
            while (read < reply.Length)
            {
                int n = stream.Read(reply, read, reply.Length - read);
                if (n == 0) break;
                read += n;
            }
            return reply;
        }

        private static byte[] Header(string password, uint size)
        {
            // A fixed 16-byte key, built from ASCII, is passed into the header constructor.
            byte[] key = Encoding.ASCII.GetBytes("0123456789abcdef");
            // Every header carries customer "cust42", a distribution-list destination named "ward
            // list" and the TWL operation. The tests then vary only the password and the size.
            var header = new ZdrFileHeader_1_00(ClientHandler.Operations.TWL.ToString(), "case.twl", size, key,
                "cust42", password, ZdrFileHeader.DestinationTypes.DistributionList, "", "ward list");
            return header.Bytes;
        }

        [Fact]
        public void DialUpDeviceSendsAFileThatIsHandedOnWithItsCustomer()
        {
            var (socket, device) = Connect();
            var handler = new ClientHandler(20);
            string seenPassword = null;
            RealtimeInfo info = null;
            string infoUser = null;
            var done = new ManualResetEventSlim();
            // Captures the password the handler passes through, and accepts only customer
            // "cust42".
            handler.GetCustomerStatus += (user, pass) => { seenPassword = pass; return user == "cust42" ? CustomerStatusType.Valid : CustomerStatusType.DoesNotExist; };
            handler.GetDistributionListStatus += (user, pass, list) => list == "ward list" ? DistributionListStatusType.Good : DistributionListStatusType.DoesNotExist;
            // Raised once the whole file is in. It sets the event so that the test can wait for
            // the callback, which may run on another thread.
            handler.NewFileReceived += (i, user, pass) => { info = i; infoUser = user; done.Set(); };
            // The handler takes ownership of the accepted socket, and the device end talks to it
            // as a real device would.
            handler.Start(socket);

            byte[] file = Payload(300);
            using (device)
            {
                NetworkStream stream = device.GetStream();
                byte[] header = Header("s3cret", (uint)file.Length);
                stream.Write(header, 0, header.Length);
                // The header must be answered before the file body is sent. The device writes the
                // body only after reading this reply.
                var accepted = new ZdrResponse(ReadReply(stream));
                // Exactly the size announced in the header is sent. The handler replies again once
                // it has that many bytes.
                stream.Write(file, 0, file.Length);
                var stored = new ZdrResponse(ReadReply(stream));

                Assert.Equal(ZdrResponse.Responses.HDRD, accepted.Response);
                Assert.Equal(ZdrResponse.Responses.CH, stored.Response);
                Assert.True(done.Wait(20000));
            }
            Assert.Equal("s3cret", seenPassword);
            Assert.Equal(file, info.FileData);
            Assert.Equal(InfoType.Twl, info.InfoType);
            Assert.Equal(DestinationType.DistributionList, info.DestinationType);
            Assert.Equal("cust42", infoUser);
        }

        [Fact]
        public void DialUpDeviceOfAnUnknownCustomerIsRefused()
        {
            var (socket, device) = Connect();
            var handler = new ClientHandler(20);
            bool fileReceived = false;
            // Every customer is unknown, so the logon fails at the header stage.
            handler.GetCustomerStatus += (user, pass) => CustomerStatusType.DoesNotExist;
            handler.NewFileReceived += (i, user, pass) => fileReceived = true;
            handler.Start(socket);

            using (device)
            {
                NetworkStream stream = device.GetStream();
                byte[] header = Header("s3cret", 300);
                stream.Write(header, 0, header.Length);
                var reply = new ZdrResponse(ReadReply(stream));

                Assert.Equal(ZdrResponse.Responses.HDR_FAIL, reply.Response);
                Assert.Equal(ZdrResponse.ErrorCodes.LOGON_FAILURE, reply.ErrorCode);
            }
            // The file body was never sent, and the callback must not have fired.
            Assert.False(fileReceived);

            // A header of a version the server does not know is answered with an error.
            (socket, device) = Connect();
            // A handler with no event handlers attached is enough here, since the version check
            // comes before any customer lookup.
            new ClientHandler(20).Start(socket);
            using (device)
            {
                NetworkStream stream = device.GetStream();
                byte[] header = Header("s3cret", 300);
                header[9] = 99;
                stream.Write(header, 0, header.Length);
                var reply = new ZdrResponse(ReadReply(stream));

                Assert.Equal(ZdrResponse.Responses.ERR, reply.Response);
                Assert.Equal(ZdrResponse.ErrorCodes.UNSUPPORTED_VERSION, reply.ErrorCode);
            }
        }

        [Fact]
        public void LicenceCheckedTransfersRefuseWithoutALicence()
        {
            // Each of these entry points throws a plain Exception when no licence is present.
            Assert.Throws<Exception>(() => new DunServer(0, 10));
            Assert.Throws<Exception>(() => new PatientDemographicClient("127.0.0.1"));
            Assert.Throws<Exception>(() => new RealtimeInfoSerializer().Serialize(new RealtimeInfo(), Path.Combine(_dir, "a.rtg")));
            // The serializer throws before it creates the output file.
            Assert.False(File.Exists(Path.Combine(_dir, "a.rtg")));
        }

        #endregion

        #region Web service of a device

        /// <summary>A self-signed certificate of the device, made with BouncyCastle.</summary>
        private static X509Certificate2 Certificate()
        {
            // Builds a throwaway RSA 2048 key pair and a self-signed certificate whose subject and
            // issuer are both CN=127.0.0.1.
            var random = new Org.BouncyCastle.Security.SecureRandom();
            var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(random, 2048));
            var pair = keys.GenerateKeyPair();
            var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=127.0.0.1");
            var generator = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            generator.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            // Valid from one day before to one day after now, so clock skew between the steps
            // cannot make it not yet valid or expired.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(pair.Public);
            var cert = generator.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
            // The certificate and key go through a PKCS#12 blob. This is how an X509Certificate2
            // that carries its private key is obtained, which SslStream needs to act as a server.
            var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("device", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(pair.Private),
                new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(cert) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "pw".ToCharArray(), random);
                return new X509Certificate2(pfx.ToArray(), "pw", X509KeyStorageFlags.Exportable);
            }
        }

        /// <summary>
        /// A device's HTTPS web service on loopback: answers one request with the body, deflated
        /// behind a two-byte zlib header, and hands back the request head.
        /// </summary>
        private static (string url, Task<string> request) Device(byte[] body)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The URL uses the port the OS assigned, and the path the download test later asserts
            // on.
            string url = "https://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/data/case/";
            Task<string> request = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var ssl = new SslStream(client.GetStream()))
                {
                    // The listener is stopped as soon as the one connection is accepted, so it
                    // serves exactly one request.
                    listener.Stop();
                    ssl.AuthenticateAsServer(Certificate());
                    var head = new StringBuilder();
                    // Reads the request head one byte at a time until the blank line that ends the
                    // HTTP headers. No request body is expected.
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                        head.Append((char)ssl.ReadByte());
                    var deflated = new MemoryStream();
                    // These two bytes come before the raw deflate data from DeflateStream, forming
                    // the zlib wrapping the client must handle.
                    deflated.WriteByte(0x78); deflated.WriteByte(0x9C);
                    // leaveOpen is true, so disposing the DeflateStream flushes the last block
                    // into the memory stream without closing it. This lets ToArray then read the
                    // result.
                    using (var deflate = new DeflateStream(deflated, CompressionMode.Compress, true))
                        deflate.Write(body, 0, body.Length);
                    byte[] payload = deflated.ToArray();
                    // Content-Length is the compressed size, and Connection: close tells the
                    // client that nothing follows the body.
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Encoding: deflate\r\nContent-Length: " + payload.Length + "\r\nConnection: close\r\n\r\n");
                    ssl.Write(reply, 0, reply.Length);
                    ssl.Write(payload, 0, payload.Length);
                    ssl.Flush();
                    // The head is returned through the task, so the test can check the request
                    // after the download finishes.
                    return head.ToString();
                }
            });
            return (url, request);
        }

        [Fact]
        public void WebServiceDownloadReadsADeflatedReplyOverHttps()
        {
            // The program's own first step: the client factory, which also accepts the device's
            // own certificate.
            IWebServiceClient client = WebServiceClient.Create(WebServiceType.Case);
            // Asking for Case gives a client whose type is XCase.
            Assert.Equal(WebServiceType.XCase, client.ServiceType);

            byte[] body = Encoding.UTF8.GetBytes("{\"CaseList\":[{\"ID\":\"" + Guid.NewGuid() + "\"}]}");
            var (url, request) = Device(body);
            var transport = new CommunicationClient();
            var headers = new WebHeaderCollection();
            // A fixed Basic credential, checked later to arrive unchanged in the request head.
            headers[HttpRequestHeader.Authorization] = "Basic dTpw";
            headers[HttpRequestHeader.AcceptEncoding] = "deflate";
            // SetHeaders with "application/json" is what makes the request carry that Accept
            // header, as asserted below.
            transport.SetHeaders(headers, "application/json");

            byte[] got = transport.DownloadData(url, headers, out WebHeaderCollection responseHeaders);

            // The bytes returned match the original body, so the transport removed the zlib header
            // and inflated the deflate stream.
            Assert.Equal(body, got);
            // Result blocks until the fake device has sent its reply and returned the head it
            // read.
            string head = request.Result;
            Assert.StartsWith("GET /data/case/ HTTP/1.1", head);
            Assert.Contains("Accept: application/json", head);
            Assert.Contains("Authorization: Basic dTpw", head);
        }

        [Fact]
        public void WebServiceFactoryHasNoClientForTheOlderServices()
        {
            Assert.Equal(WebServiceType.XTwelveLead, WebServiceClient.Create(WebServiceType.TwelveLead).ServiceType);
            // DataCommCase has no client, and the factory throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => WebServiceClient.Create(WebServiceType.DataCommCase));
        }

        /// <summary>The transport as the patient demographic client sees it.</summary>
        private sealed class DeviceTransport : IWebTransferClient
        {
            /// <summary>
            /// Records each name passed to SetHeaders, one per request made.
            /// </summary>
            public readonly List<string> Accepts = new List<string>();
            public string Uploaded;
            public string Authorization;

            public byte[] DownloadData(string url, WebHeaderCollection requestHeaders, out WebHeaderCollection responseHeaders)
            {
                Authorization = requestHeaders[HttpRequestHeader.Authorization];
                responseHeaders = new WebHeaderCollection();
                // A fixed reply with every field filled. Gender 1 and SystemSerialNum are used to
                // check the mapping to the info object.
                return Encoding.UTF8.GetBytes("{\"PatientDemographicInfo\":{\"FirstName\":\"Ann\",\"LastName\":\"Lee\",\"Age\":44,\"Gender\":1,\"PatientId\":\"P-7\",\"SystemSerialNum\":\"AR12\",\"UnitId\":\"U9\"}}");
            }

            public void UploadFile(string url, string json, WebHeaderCollection requestHeaders, out WebHeaderCollection responseHeaders)
            {
                Uploaded = json;
                responseHeaders = new WebHeaderCollection();
            }

            public void SetHeaders(WebHeaderCollection headers, string name) { Accepts.Add(name); }
            /// <summary>
            /// Returns the stream unchanged, so whatever is uploaded is recorded as plain text.
            /// </summary>
            public Stream Compress(Stream rawstream, CompressionMethod method) { return rawstream; }
            public void SetMacAddress(System.Net.NetworkInformation.PhysicalAddress macAddr) { }
            public void SetTimeout(int timeout) { }
        }

        [Fact]
        public void PatientDemographicsAreReadFromAndWrittenBackToTheDevice()
        {
            var transport = new DeviceTransport();
            // This constructor takes a transport and no address, and the test passes a null
            // address without the licence check refusing.
            var client = new PatientDemographicClient(null, transport);

            IPatientDemographicInfo info = client.GetData();
            info.FirstName = "Anna";
            client.UpdateDevice(info);

            Assert.Equal("Lee", info.LastName);
            Assert.Equal(Gender.Female, info.Gender);
            Assert.Equal("AR12", info.SerialNumber);
            string defaults = Resources.RestDiscoveryDefaultUserName + ":" + Resources.RestDiscoveryDefaultPassword;
            // The default credentials from Resources are joined with a colon, encoded as UTF-8 and
            // then base64-encoded behind "Basic ".
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(defaults)), transport.Authorization);
            // SetHeaders is called once for the GET and once for the PUT, each time with
            // "application/json".
            Assert.Equal(new[] { "application/json", "application/json" }, transport.Accepts);
            // The uploaded text uses single-quoted names and values with spaces around the colon,
            // so a plain substring check is used.
            Assert.Contains("'FirstName' : 'Anna'", transport.Uploaded);

            // A name left empty, and one with an apostrophe, which the name check allows.
            info.MiddleName = null;
            info.LastName = "O'Lee";
            client.UpdateDevice(info);
            // The uploaded text lacks outer braces, so they are added before parsing. Newtonsoft
            // accepts the single quotes, and the apostrophe in O'Lee must be escaped to survive
            // the round trip.
            Assert.Equal("O'Lee", Newtonsoft.Json.Linq.JObject.Parse("{" + transport.Uploaded + "}")["LastName"].ToString());
        }

        [Fact]
        public void PatientDemographicsAreReadAndWrittenAtTheDevicesAddress()
        {
            string address = "127.0.0.1:" + FakeService.FreePort();
            using (var device = new FakeService("http://" + address + "/"))
            {
                // Registers a JSON reply for the GET and a bare 200 for the PUT on the same path.
                device.Json("GET", "/data/v3/PatientDemographic/", new { PatientDemographicInfo = new { LastName = "Lee" } });
                device.Status("PUT", "/data/v3/PatientDemographic/", HttpStatusCode.OK);
                // Behind the licence check: the address the constructor keeps.
                var client = new PatientDemographicClient(null, new CommunicationClient());
                // The constructor that takes an address is behind the licence check. The address
                // is therefore set on the private field after construction, which is the field
                // that constructor fills.
                typeof(PatientDemographicClient).GetField("_address", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, address);

                IPatientDemographicInfo info = client.GetData();
                info.FirstName = "Anna";
                client.UpdateDevice(info);

                Assert.Equal("Lee", info.LastName);
                var requests = device.Requests("/data/v3/PatientDemographic/");
                // Both calls reach the same path in order, as first a GET and then a PUT.
                Assert.Equal(new[] { "GET", "PUT" }, requests.Select(r => r.Method));
                Assert.All(requests, r => Assert.Equal("application/json", r.Headers["Accept"]));
                Assert.Contains("'FirstName' : 'Anna'", requests[1].Text);
            }
        }

        [Fact]
        public void PatientDemographicsAreNotWrittenBeforeTheyWereRead()
        {
            var transport = new DeviceTransport();
            var client = new PatientDemographicClient(null, transport);
            // Updating before any GetData throws a plain Exception, and nothing reaches the
            // transport.
            Assert.Throws<Exception>(() => client.UpdateDevice(new DeviceTransportInfo()));
            Assert.Null(transport.Uploaded);
        }

        /// <summary>
        /// A bare info object that was never read from a device. SerialNumber and UnitId are always
        /// null.
        /// </summary>
        private sealed class DeviceTransportInfo : IPatientDemographicInfo
        {
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string LastName { get; set; }
            public int Age { get; set; }
            public Gender Gender { get; set; }
            public string PatientId { get; set; }
            public string SerialNumber { get { return null; } }
            public string UnitId { get { return null; } }
        }

        #endregion
    }
}
