// Stand-in for the photo printer (a device): one TCP session as the app's CPNPTrans / CPNPTransChangeSetting /
// CPNPTransFirmup and the QX10Print, CP2ndGPrint, QX10ChangeSetting and Firmup loops drive it: print (QX10 page by
// page, CP as a spool job), soft-AP passphrase change and firmware transfer. The printer leads: every status block
// says what it wants next (a data request with offset and length), and the app answers with one block.
//
// App -> printer: blocks [u16 type][u16 code][u32 length of the whole block][...], little-endian (CPNPMakedata*).
// Printer -> app: one 64-byte status block (CPNPConnected) for each status poll, the 8-byte block
// FF FF FF FF 08 00 00 00 (CPNPSock); the session has no open or end message of its own, it ends when the socket
// closes. CP: print-data request 0x000200pp, overcoat-data request 0x0002FFpp (pp = page index in the spool job),
// PrintedNum u32 at 0x20, SpooledNum (pages received) u32 at 0x24 (CPNPConnected).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Printer
{
    internal class Session
    {
        public static readonly int Port = int.TryParse(Environment.GetEnvironmentVariable("CPNP_TCP_PORT"), out int p) ? p : 8609;

        // asked for per data request; the app builds at most 524 252 bytes of data per block
        private const int Chunk = 0x10000;
        private const int MaxBlock = 0x68 + 524252;

        // DataRequest (CPNPConnected)
        private const long RequestNone = 0x00000000;
        private const long RequestStartPrint = 0x00010000;
        private const long RequestJpeg = 0x00020000;
        private const long RequestOcQX = 0x0002FFFF;
        private const long RequestOcCP = 0x0002FF00;
        private const long RequestEndPrint = 0x00030000;
        private const long RequestExecuteSpoolPrint = 0x00070000;
        private const long RequestExecuteChangeSetting = 0x01030000;
        private const long RequestFirmData = 0x02020000;
        private const long RequestExecuteFirmup = 0x02030000;

        // DeviceStatus
        private const int StatusChangeSetting = 0x101;
        private const int StatusFirmReceiving = 0x201;
        private const int StatusFirmReady = 0x202;
        private const int StatusWaitDisconnect = 0xF0;
        private const int StatusErrorPausing = 0xFF0C;
        private const int StatusResumeWaiting = 0xFF0D;
        // heat wait, yellow, heat wait, magenta, heat wait, cyan, heat wait, overcoat
        private static readonly int[] Passes = { 0xFF02, 0xFF03, 0xFF04, 0xFF05, 0xFF06, 0xFF07, 0xFF08, 0xFF09 };

        private const int PrintedNumAddress = 0x20;
        private const int SpooledNumAddress = 0x24;

        private enum Job { None, QX, CP, Firmware }

        private readonly Device _dev;
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly string _peer;

        // what the next status block says
        private long _request = RequestStartPrint;
        private long _retry;
        private long _offset;
        private long _length;
        private int _status;
        private long _error;
        private readonly Queue<int> _steps = new Queue<int>();
        private Action _then;
        private string _lastStatus;

        // the job in progress
        private Job _job;
        private bool _cancelled;
        private byte[] _data;
        private byte[] _oc;
        private bool _qxOvercoat;
        private int _pageNo;
        private int _page;
        private int _pages;
        private int _spooled;
        private long[] _sizes;
        private long[] _ocSizes;
        private string _paper;
        private byte[] _fwExt;
        private byte[] _fwInt;

        public Session(Device dev, TcpClient client)
        {
            _dev = dev;
            _client = client;
            _stream = client.GetStream();
            _peer = client.Client.RemoteEndPoint.ToString();
        }

        public static void Put(byte[] b, int at, int size, long value)
        {
            for (int i = 0; i < size; i++)
            {
                b[at + i] = (byte)(value >> (8 * i));
            }
        }

        public static long Get(byte[] b, int at, int size)
        {
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value |= (long)b[at + i] << (8 * i);
            }
            return value;
        }

        public void Run()
        {
            lock (_dev.Lock)
            {
                _dev.Sessions++;
            }
            Log("session open");
            try
            {
                var head = new byte[8];
                while (ReadExact(head, 0, 8))
                {
                    int type = (int)Get(head, 0, 2);
                    int code = (int)Get(head, 2, 2);
                    long total = Get(head, 4, 4);
                    if (type == 0xFFFF && code == 0xFFFF)
                    {
                        SendStatus();
                        continue;
                    }
                    if (total < 8 || total > MaxBlock)
                    {
                        Log($"block type 0x{type:X4} code 0x{code:X4} with length {total}: not a block, closing");
                        break;
                    }
                    var block = new byte[total];
                    Array.Copy(head, block, 8);
                    if (!ReadExact(block, 8, (int)total - 8))
                    {
                        break;
                    }
                    lock (_dev.Lock)
                    {
                        Command(type, code, block);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Log($"session error: {e}");
            }
            finally
            {
                lock (_dev.Lock)
                {
                    End();
                }
                _client.Close();
            }
        }

        private bool ReadExact(byte[] buf, int at, int count)
        {
            while (count > 0)
            {
                int n = _stream.Read(buf, at, count);
                if (n <= 0)
                {
                    return false;
                }
                at += n;
                count -= n;
            }
            return true;
        }

        private void Log(string line) => _dev.Log($"tcp {_peer}: {line}");

        private void SendStatus()
        {
            var s = new byte[64];
            lock (_dev.Lock)
            {
                Tick();
                long error = _error != 0 ? _error : _dev.IsFatalError ? _dev.Error : 0;
                Put(s, 0x08, 2, _status);
                s[0x0B] = (byte)_dev.BatteryLevel;
                Put(s, 0x0C, 4, error);
                Put(s, 0x10, 4, _request);
                Put(s, 0x14, 4, _retry);
                Put(s, 0x18, 4, _offset);
                Put(s, 0x1C, 4, _length);
                // a spool job's pages are printed once the app has ended the session, so none is printed yet
                Put(s, PrintedNumAddress, 4, 0);
                Put(s, SpooledNumAddress, 4, _spooled);
                string text = $"status: request 0x{_request:X8}, device status 0x{_status:X4}, error 0x{error:X}";
                if (text != _lastStatus)
                {
                    _lastStatus = text;
                    Log(text);
                }
            }
            _stream.Write(s, 0, s.Length);
        }

        /// <summary>Moves on by one step of a printing phase (one step per status poll).</summary>
        private void Tick()
        {
            // Each heat wait, colour pass and overcoat pass lasts exactly one status poll here,
            // however quickly the app polls, rather than taking the time a real print would.
            while (_steps.Count > 0)
            {
                int step = _steps.Peek();
                bool pause = step == StatusErrorPausing || step == StatusResumeWaiting;
                if (pause && !_dev.IsReturnableError)
                {
                    // resumed
                    _steps.Dequeue();
                    continue;
                }
                // resume-waiting stays until ResumePrint clears the error
                if (step != StatusResumeWaiting)
                {
                    _steps.Dequeue();
                }
                _status = step;
                _error = pause ? _dev.Error : 0;
                return;
            }
            if (_then != null)
            {
                Action then = _then;
                _then = null;
                then();
            }
        }

        /// <summary>Shows the device statuses one poll each, then does what follows.</summary>
        private void Then(IEnumerable<int> steps, Action then)
        {
            foreach (int step in steps)
            {
                _steps.Enqueue(step);
            }
            if (_steps.Count == 0)
            {
                then();
            }
            else
            {
                _then = then;
            }
        }

        /// <summary>A returnable error set on the printer shows up as error-pausing, then resume-waiting.</summary>
        private IEnumerable<int> Pause() =>
            _dev.IsReturnableError ? new[] { StatusErrorPausing, StatusErrorPausing, StatusResumeWaiting } : new int[0];

        /// <summary>Sets the next request; a new retry number tells the app it is a new one.</summary>
        private void Ask(long request, long offset = 0, long length = 0, int status = 0)
        {
            _request = request;
            _offset = offset;
            _length = length;
            _status = status;
            _error = 0;
            _retry++;
        }

        private void Command(int type, int code, byte[] b)
        {
            switch ((type, code))
            {
                case (0x0000, 0x0000):
                    StartPrint(b);
                    break;
                case (0x0000, 0x0007):
                    StartSpool(b);
                    break;
                case (0x0000, 0x0001):
                    PrintData(b);
                    break;
                case (0x0000, 0x0005):
                    OcData(b);
                    break;
                case (0x0000, 0x0008):
                    ExecuteSpoolPrint();
                    break;
                case (0x0000, 0x0003):
                    EndPrint();
                    break;
                case (0x0000, 0x0002):
                    Log($"CancelPrint (mode {Get(b, 0x08, 4)}): job cancelled");
                    _steps.Clear();
                    _then = null;
                    _cancelled = true;
                    Ask(RequestEndPrint);
                    break;
                case (0x0000, 0x0006):
                    if (_dev.IsReturnableError)
                    {
                        Log($"ResumePrint: error {_dev.ErrorName} (0x{_dev.Error:X}) cleared");
                        _dev.SetError(null);
                    }
                    else
                    {
                        Log("ResumePrint: nothing to resume");
                    }
                    break;
                case (0x0100, 0x0111):
                    int end = Array.IndexOf(b, (byte)0, 0x18, 16);
                    string passphrase = Encoding.ASCII.GetString(b, 0x18, (end < 0 ? 0x28 : end) - 0x18);
                    Log($"soft-AP setting: passphrase {_dev.Password} -> {passphrase}");
                    _dev.Password = passphrase;
                    Ask(RequestExecuteChangeSetting, 0, 0, StatusChangeSetting);
                    break;
                case (0x0100, 0x0101):
                    Log("ExecuteChangeSetting");
                    Ask(RequestNone, 0, 0, StatusWaitDisconnect);
                    break;
                case (0x0200, 0x0201):
                    StartFirmup(b);
                    break;
                case (0x0200, 0x0202):
                    FirmData(b);
                    break;
                case (0x0200, 0x0203):
                    Log("ExecuteFirmup");
                    Ask(RequestNone, 0, 0, StatusWaitDisconnect);
                    break;
                default:
                    Log($"unknown block type 0x{type:X4} code 0x{code:X4}, {b.Length} bytes: ignored");
                    break;
            }
        }

        private void StartPrint(byte[] b)
        {
            _job = Job.QX;
            _cancelled = false;
            _qxOvercoat = b[0x10] == 0xFF;
            Log($"StartPrint: {Get(b, 0x0C, 2)} image(s), print size {Get(b, 0x0E, 2)}, overcoat 0x{b[0x10]:X2} " +
                (_qxOvercoat ? "(overcoat data follows)" : "(glossy)"));
            Ask(RequestJpeg, 0, Chunk);
        }

        private void StartSpool(byte[] b)
        {
            _job = Job.CP;
            _cancelled = false;
            _pages = (int)Get(b, 0x0C, 2);
            _sizes = new long[_pages];
            _ocSizes = new long[_pages];
            for (int i = 0; i < _pages; i++)
            {
                _sizes[i] = Get(b, 0x20 + 8 * i, 4);
                _ocSizes[i] = Get(b, 0x24 + 8 * i, 4);
            }
            switch (Get(b, 0x0E, 2))
            {
                case 2: _paper = "card"; break;
                case 3: _paper = "L"; break;
                case 4: _paper = "post"; break;
                default: _paper = "auto"; break;
            }
            _page = 0;
            _spooled = 0;
            Log($"StartSpool: {_pages} page(s), paper {_paper}, overcoat setting {b[0x10]}, auto correction 0x{b[0x11]:X2}, " +
                $"border {b[0x12]}, finish 0x{b[0x13]:X2}, sizes [{string.Join(", ", _sizes)}], overcoat sizes [{string.Join(", ", _ocSizes)}]");
            if (_pages > 0)
            {
                AskPage();
            }
        }

        private void AskPage() => Ask(RequestJpeg | (uint)_page, 0, _sizes[_page] > 0 ? Math.Min(Chunk, _sizes[_page]) : Chunk);

        /// <summary>Puts one chunk into the buffer; the app always sends the length asked, past the end too.</summary>
        private static void Receive(ref byte[] buffer, byte[] b, long total, long offset, long length)
        {
            if (buffer == null || offset == 0 || buffer.Length != total)
            {
                buffer = new byte[total];
            }
            long count = Math.Min(Math.Min(length, b.Length - 0x68), total - offset);
            if (count > 0)
            {
                Array.Copy(b, 0x68, buffer, offset, count);
            }
        }

        private void PrintData(byte[] b)
        {
            if (_job != Job.QX && _job != Job.CP)
            {
                Log("print data outside a print job: ignored");
                return;
            }
            long total = Get(b, 0x14, 4);
            long offset = Get(b, 0x60, 4);
            long length = Get(b, 0x64, 4);
            if (total == 0 && _job == Job.CP)
            {
                total = _sizes[_page];
            }
            string page = _job == Job.CP ? $"spool page {_page + 1}" : "page";
            string oc = _job == Job.CP ? $", overcoat 0x{b[0x20]:X2}" : "";
            Log($"print data ({page}): offset {offset}, length {length} of {total}, image {Get(b, 0x18, 4)}x{Get(b, 0x1C, 4)}{oc}");
            Receive(ref _data, b, total, offset, length);

            long next = offset + length;
            long request = _job == Job.CP ? RequestJpeg | (uint)_page : RequestJpeg;
            if (next < total)
            {
                Ask(request, next, Math.Min(Chunk, total - next));
                return;
            }
            // Nothing is printed here. The finished page is only numbered and saved as a picture
            // in OutDir. PrintedTotal is counted at EndPrint for QX jobs and when the session ends
            // for spool jobs.
            _pageNo = _dev.NextPageNo();
            Log($"page {_pageNo} received, {total} bytes: {Pictures.SavePage(_dev.OutDir, _pageNo, _data)}");
            if (_job == Job.QX && _qxOvercoat)
            {
                Ask(RequestOcQX, 0, Chunk);
            }
            else if (_job == Job.CP && _ocSizes[_page] > 0)
            {
                Ask(RequestOcCP | (uint)_page, 0, Math.Min(Chunk, _ocSizes[_page]));
            }
            else
            {
                PageDone();
            }
        }

        private void OcData(byte[] b)
        {
            if (_job != Job.QX && _job != Job.CP)
            {
                Log("overcoat data outside a print job: ignored");
                return;
            }
            long total = _job == Job.CP ? _ocSizes[_page] : Get(b, 0x0C, 4);
            long offset = Get(b, 0x60, 4);
            long length = Get(b, 0x64, 4);
            int width = (int)Get(b, 0x10, 4);
            int height = (int)Get(b, 0x14, 4);
            Log($"overcoat data: type {Get(b, 0x08, 4)}, offset {offset}, length {length} of {total}, pattern {width}x{height}");
            Receive(ref _oc, b, total, offset, length);

            long next = offset + length;
            if (next < total)
            {
                Ask(_job == Job.CP ? RequestOcCP | (uint)_page : RequestOcQX, next, Math.Min(Chunk, total - next));
                return;
            }
            Log($"page {_pageNo} overcoat received, {total} bytes: {Pictures.SaveOvercoat(_dev.OutDir, _pageNo, _oc, width, height)}");
            PageDone();
        }

        private void PageDone()
        {
            if (_job == Job.QX)
            {
                // heat wait, then the pause if an error is set, then the colour and overcoat passes, then EndPrint
                Ask(RequestNone);
                Then(Passes.Take(1).Concat(Pause()).Concat(Passes.Skip(1)), () => Ask(RequestEndPrint));
            }
            else
            {
                _spooled++;
                Ask(RequestNone);
                Then(Pause(), () => Ask(RequestExecuteSpoolPrint));
            }
        }

        private void ExecuteSpoolPrint()
        {
            if (_job != Job.CP)
            {
                Log("ExecuteSpoolPrint outside a spool job: ignored");
                return;
            }
            Log($"ExecuteSpoolPrint after spool page {_page + 1} of {_pages}");
            _page++;
            if (_page < _pages)
            {
                AskPage();
            }
            else
            {
                Ask(RequestStartPrint);
            }
        }

        private void EndPrint()
        {
            if (_job == Job.QX && !_cancelled)
            {
                _dev.PrintedTotal++;
                Log($"EndPrint: page {_pageNo} printed");
            }
            else
            {
                Log(_cancelled ? "EndPrint: job cancelled" : "EndPrint");
            }
            if (_job == Job.CP && _cancelled)
            {
                _spooled = 0;
            }
            _job = Job.None;
            Ask(RequestStartPrint);
        }

        private void StartFirmup(byte[] b)
        {
            _job = Job.Firmware;
            _fwExt = b.Skip(0x08).Take(4).ToArray();
            _fwInt = b.Skip(0x0C).Take(4).ToArray();
            long size = Get(b, 0x10, 4);
            _data = null;
            Log($"StartFirmup: version {Device.Version(_fwExt)} ({Device.IntVersionText(_fwInt)}), {size} bytes");
            Ask(RequestFirmData, 0, Math.Min(Chunk, size), StatusFirmReceiving);
        }

        private void FirmData(byte[] b)
        {
            if (_job != Job.Firmware)
            {
                Log("firmware data outside a firmware transfer: ignored");
                return;
            }
            long total = Get(b, 0x10, 4);
            long offset = Get(b, 0x60, 4);
            long length = Get(b, 0x64, 4);
            Log($"firmware data: offset {offset}, length {length} of {total}");
            Receive(ref _data, b, total, offset, length);

            long next = offset + length;
            if (next < total)
            {
                Ask(RequestFirmData, next, Math.Min(Chunk, total - next), StatusFirmReceiving);
                return;
            }
            string file = Path.Combine(_dev.OutDir, $"firmware{_dev.NextFirmwareNo()}.bin");
            File.WriteAllBytes(file, _data);
            string trailer = total >= 12 ? Device.Version(_data.Skip((int)total - 12).Take(4).ToArray()) : "none";
            if (_dev.ErrorName == "firmfile")
            {
                Log($"firmware received, {total} bytes -> {file}; firmware file error reported");
                Ask(RequestNone, 0, 0, StatusFirmReceiving);
                _error = _dev.Error;
                return;
            }
            _dev.ExtVersion = _fwExt;
            _dev.IntVersion = _fwInt;
            Log($"firmware received, {total} bytes (version in the file {trailer}) -> {file}; " +
                $"the printer now reports version {Device.Version(_fwExt)} ({Device.IntVersionText(_fwInt)})");
            // QX10 (old flow) waits for ExecuteFirmup; CP1500 is done with no request and status ready
            Ask(_dev.IsQX ? RequestExecuteFirmup : RequestNone, 0, 0, StatusFirmReady);
        }

        private void End()
        {
            _dev.Sessions--;
            if (_job == Job.CP && !_cancelled && _spooled > 0)
            {
                _dev.PrintedTotal += _spooled;
                _dev.PrintedBySize[_paper] = (_dev.PrintedBySize.TryGetValue(_paper, out int n) ? n : 0) + _spooled;
                Log($"printing the {_spooled} spooled page(s), paper {_paper}");
            }
            Log("session closed");
        }
    }
}
