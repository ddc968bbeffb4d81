// Stand-in for Laerdal.Dfu: installs a firmware package (zip: manifest, init packet, image) on a peripheral of the
// Plugin.BLE stand-in's simulated radio over its secure DFU service, in chunks. No real device is updated.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Laerdal.Dfu.Enums;
using Laerdal.Dfu.EventArgs;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Laerdal.Dfu
{
    public class DfuInstallation : INotifyPropertyChanged
    {
        private static readonly Guid DfuService = Guid.Parse("0000FE59-0000-1000-8000-00805F9B34FB");
        private static readonly Guid ControlPoint = Guid.Parse("8EC90001-F315-4F60-9FB8-838830DAEA50");
        private static readonly Guid Packet = Guid.Parse("8EC90002-F315-4F60-9FB8-838830DAEA50");
        private const int ChunkSize = 128;

        private readonly string _deviceId;
        private readonly string _fileUrl;
        private TaskCompletionSource<byte[]> _response;
        private DfuState _state;
        private double _progress;
        private double _avgSpeed;
        private TimeSpan _timeLeft;
        private TimeSpan _duration;
        private DfuError _error;
        private string _errorMessage;

        /// <param name="deviceId">The device's id: a Guid (iOS) or a MAC address "AA:BB:CC:DD:EE:FF" (Android).</param>
        /// <param name="fileUrl">Path of the firmware zip.</param>
        public DfuInstallation(string deviceId, string fileUrl)
        {
            _deviceId = deviceId;
            _fileUrl = fileUrl;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DfuErrorEventArgs> ErrorOccured;

        public event EventHandler<DfuState> StateChanged;

        public event EventHandler<DfuProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Ignored by this stub; Laerdal.Dfu hands this setting on to Nordic's DFU library to allow
        /// buttonless secure DFU.
        /// </summary>
        public bool? EnableUnsafeExperimentalButtonlessServiceInSecureDfu { get; set; }

        public DfuState State { get => _state; private set => Set(ref _state, value); }

        public double Progress { get => _progress; private set => Set(ref _progress, value); }

        public double AvgSpeedBytesPerSecond { get => _avgSpeed; private set => Set(ref _avgSpeed, value); }

        public TimeSpan EstimatedTimeLeft { get => _timeLeft; private set => Set(ref _timeLeft, value); }

        public TimeSpan Duration { get => _duration; private set => Set(ref _duration, value); }

        public DfuError Error { get => _error; private set => Set(ref _error, value); }

        public string ErrorMessage { get => _errorMessage; private set => Set(ref _errorMessage, value); }

        public async void Start()
        {
            var clock = Stopwatch.StartNew();
            IDevice device = null;
            ICharacteristic control = null;
            var adapter = CrossBluetoothLE.Current.Adapter;
            try
            {
                ReadPackage(out var init, out var image);
                Enter(DfuState.Connecting);
                // Plugin.BLE on Android forms a device's Guid from its MAC address.
                var id = Guid.TryParse(_deviceId, out var guid) ? guid : Guid.Parse("00000000-0000-0000-0000-" + _deviceId.Replace(":", ""));
                device = adapter.ConnectedDevices.FirstOrDefault(d => d.Id == id) ?? await adapter.ConnectToKnownDeviceAsync(id);
                var service = await device.GetServiceAsync(DfuService) ?? throw new DfuException(DfuError.DeviceNotFound, "The device has no DFU service.");
                control = await service.GetCharacteristicAsync(ControlPoint);
                var packet = await service.GetCharacteristicAsync(Packet);
                control.ValueUpdated += OnResponse;
                await control.StartUpdatesAsync();

                Enter(DfuState.Starting);
                await SendObject(control, packet, 0x01, init, null);
                Enter(DfuState.Uploading);
                await SendObject(control, packet, 0x02, image, sent =>
                {
                    Duration = clock.Elapsed;
                    AvgSpeedBytesPerSecond = Math.Round(sent / Math.Max(clock.Elapsed.TotalSeconds, 0.001));
                    EstimatedTimeLeft = TimeSpan.FromSeconds((image.Length - sent) / Math.Max(AvgSpeedBytesPerSecond, 1));
                    Progress = (double)sent / image.Length;
                    ProgressChanged?.Invoke(this, new DfuProgressChangedEventArgs(Progress));
                });
                // This stub goes from Uploading straight to Disconnecting; Nordic's DFU library,
                // which Laerdal.Dfu wraps, reports a Validating state between them.
                Enter(DfuState.Disconnecting);
                control.ValueUpdated -= OnResponse;
                await adapter.DisconnectDeviceAsync(device);
                Duration = clock.Elapsed;
                Enter(DfuState.Completed);
            }
            catch (Exception ex)
            {
                if (control != null)
                {
                    control.ValueUpdated -= OnResponse;
                }
                Error = ex is DfuException dfu ? dfu.Error : ex is FileNotFoundException || ex is InvalidDataException ? DfuError.FileInvalid : DfuError.DeviceDisconnected;
                ErrorMessage = ex.Message;
                ErrorOccured?.Invoke(this, new DfuErrorEventArgs(Error, ErrorMessage));
                Enter(DfuState.Aborted);
            }
        }

        /// <summary>Init packet (.dat) and application image (.bin) named by the package's manifest.</summary>
        private void ReadPackage(out byte[] init, out byte[] image)
        {
            using (var zip = ZipFile.OpenRead(_fileUrl))
            {
                var manifest = new StreamReader(zip.GetEntry("manifest.json")?.Open() ?? throw new InvalidDataException("No manifest in the package.")).ReadToEnd();
                byte[] Entry(string key)
                {
                    var name = Regex.Match(manifest, "\"" + key + "\"\\s*:\\s*\"([^\"]+)\"").Groups[1].Value;
                    using (var stream = zip.GetEntry(name)?.Open() ?? throw new InvalidDataException($"No {key} in the package."))
                    using (var copy = new MemoryStream())
                    {
                        stream.CopyTo(copy);
                        return copy.ToArray();
                    }
                }
                init = Entry("dat_file");
                image = Entry("bin_file");
            }
        }

        /// <summary>Create (op 1), the data in chunks on the packet characteristic, then Execute (op 4).</summary>
        private async Task SendObject(ICharacteristic control, ICharacteristic packet, byte type, byte[] data, Action<int> sent)
        {
            // Each object goes in one Create, data and Execute round here, with no Select,
            // checksum or receipt-notification requests; Nordic's secure DFU selects the object
            // first, checks a CRC after the data and splits the image into objects of the size the
            // device reports.
            await Request(control, new byte[] { 0x01, type }.Concat(BitConverter.GetBytes(data.Length)).ToArray());
            for (int offset = 0; offset < data.Length; offset += ChunkSize)
            {
                await packet.WriteAsync(data.Skip(offset).Take(ChunkSize).ToArray());
                sent?.Invoke(Math.Min(offset + ChunkSize, data.Length));
                await Task.Delay(5);
            }
            await Request(control, new byte[] { 0x04 });
        }

        /// <summary>Writes a control-point request and waits for its response notification (0x60, op, result).</summary>
        private async Task Request(ICharacteristic control, byte[] request)
        {
            _response = new TaskCompletionSource<byte[]>();
            await control.WriteAsync(request);
            var done = await Task.WhenAny(_response.Task, Task.Delay(5000));
            if (done != _response.Task)
            {
                throw new DfuException(DfuError.DeviceDisconnected, "The device did not answer.");
            }
            var response = _response.Task.Result;
            if (response.Length < 3 || response[0] != 0x60 || response[1] != request[0] || response[2] != 0x01)
            {
                throw new DfuException(DfuError.RemoteOperationFailed, $"Request 0x{request[0]:X2} failed with result 0x{(response.Length > 2 ? response[2] : 0):X2}.");
            }
        }

        private void OnResponse(object sender, CharacteristicUpdatedEventArgs e) => _response?.TrySetResult(e.Characteristic.Value);

        private void Enter(DfuState state)
        {
            State = state;
            StateChanged?.Invoke(this, state);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private class DfuException : Exception
        {
            public DfuException(DfuError error, string message) : base(message)
            {
                Error = error;
            }

            public DfuError Error { get; }
        }
    }
}
