// Simulated Bluetooth LE device part (plain device stand-in, no real radio): the secure firmware update service
// (0xFE59) of a device: create an object, take its bytes on the packet characteristic, execute; the image is
// installed when its SHA-256 matches the init packet's first 32 bytes, and the version the rest names is handed on.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Plugin.BLE.Simulation;

namespace RentaVik.Host.Peripherals
{
    public class DfuTarget
    {
        private const byte Create = 0x01, Execute = 0x04, Response = 0x60;
        private const byte Success = 0x01, InvalidObject = 0x05, OperationFailed = 0x0A;
        private readonly SimulatedCharacteristic _control;
        private readonly MemoryStream _object = new MemoryStream();
        private readonly Action<string> _installed;
        private byte _type;
        private int _size;
        private byte[] _init;

        /// <param name="installed">Told the version of each image installed.</param>
        public DfuTarget(SimDevice device, Action<string> installed)
        {
            _installed = installed;
            var service = new SimulatedService(SimDevice.Uuid16(0xFE59));
            _control = new SimulatedCharacteristic(Guid.Parse("8EC90001-F315-4F60-9FB8-838830DAEA50")) { CanWrite = true, CanUpdate = true, OnWrite = OnControl };
            var packet = new SimulatedCharacteristic(Guid.Parse("8EC90002-F315-4F60-9FB8-838830DAEA50")) { CanWrite = true, OnWrite = OnPacket };
            service.Characteristics.Add(_control);
            service.Characteristics.Add(packet);
            device.Peripheral.Services.Add(service);
        }

        /// <summary>The application image installed by the last update, null before one.</summary>
        public byte[] Installed { get; private set; }

        private bool OnPacket(byte[] data)
        {
            lock (_object)
            {
                if (_object.Length + data.Length > _size)
                {
                    return false;
                }
                _object.Write(data, 0, data.Length);
                return true;
            }
        }

        private bool OnControl(byte[] request)
        {
            if (request == null || request.Length == 0)
            {
                return false;
            }
            byte result;
            lock (_object)
            {
                result = request[0] == Create && request.Length >= 6 ? Begin(request[1], BitConverter.ToInt32(request, 2))
                    : request[0] == Execute ? Finish()
                    : OperationFailed;
            }
            _control.Notify(new byte[] { Response, request[0], result });
            return true;
        }

        private byte Begin(byte type, int size)
        {
            if ((type != 1 && type != 2) || size <= 0 || (type == 2 && _init == null))
            {
                return InvalidObject;
            }
            _type = type;
            _size = size;
            _object.SetLength(0);
            return Success;
        }

        private byte Finish()
        {
            var data = _object.ToArray();
            if (_size == 0 || data.Length != _size)
            {
                return InvalidObject;
            }
            _size = 0;
            if (_type == 1)
            {
                _init = data;
                return Success;
            }
            using (var sha = SHA256.Create())
            {
                if (!sha.ComputeHash(data).SequenceEqual(_init.Take(32)))
                {
                    return OperationFailed;
                }
            }
            Installed = data;
            _installed(Encoding.UTF8.GetString(_init, 32, _init.Length - 32));
            _init = null;
            return Success;
        }
    }
}
