/*
 * Reads a BLE fitness machine's type, supported ranges and device information, and sends it
 * workout commands, filling a MachineModel that callers pass from one call to the next. Standard
 * machines are handled by reading FTMS and Device Information characteristics one at a time.
 * Vendor machines use a request-and-wait exchange: a frame is written to the write characteristic,
 * a notify handler fills a static field, and a poll loop watches that field for up to 5 seconds.
 * The vendor steps must run in order, because GetLanteVioDeviceType stores MeterID on the model
 * and every later vendor frame carries it. Write-only calls refresh just the write characteristic,
 * while the two queries also refresh the notify characteristic and subscribe a handler for the
 * length of the wait.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using LanteVio.Cores;
using LanteVio.Cores.Enums;
using LanteVio.Cores.Models;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using RentaVik.BLE.FTMS;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using Xamarin.Forms;

namespace RentaVik.Helpers
{
    /// <summary>
    /// Static helper for two protocols: the standard fitness machine profile (FTMS) and a LanteVio
    /// vendor protocol. The vendor methods share the static characteristics and reply buffers
    /// below, so only one vendor exchange should run at a time.
    /// </summary>
    public class BLEHelper
    {
        /// <summary>
        /// Set by SetLanteVioChara and replaced on every vendor call, so the value always belongs
        /// to the last service passed in.
        /// </summary>
        private static ICharacteristic charaNotify;
        /// <summary>
        /// Set by both SetLanteVioChara and SetLanteVioWrite, and used by every vendor write. Each
        /// public vendor method sets it for its own service before writing.
        /// </summary>
        private static ICharacteristic charaWrite;
        /// <summary>
        /// 200 marks "no reply yet". GetLanteVioDeviceType waits up to 5 s for the B0 handler to
        /// overwrite it with byte 3 of the reply.
        /// </summary>
        private static byte MeterID;
        /// <summary>
        /// An empty array marks "no reply yet". GetLanteVioSupportRange waits up to 5 s for the B1
        /// handler to store a checked reply here.
        /// </summary>
        private static byte[] B1Value;

        /// <summary>
        /// Checks the service for the four standard FTMS machine data characteristics (treadmill,
        /// cross trainer, rower, indoor bike) in that order and returns the first match. A service
        /// that carries both treadmill and bike data therefore reports Treadmill. Returns null when
        /// none of them is present.
        /// </summary>
        public static async Task<string> GetFTMSDeviceType(IService service)
        {
            // All characteristics are fetched once and then searched in memory. The UUIDs are
            // compared as parsed Guids, so the letter case of the reported string does not matter.
            var characteristics = await service.GetCharacteristicsAsync();

            if (characteristics.FirstOrDefault(x => Guid.Parse(x.Uuid).Equals(
                Guid.Parse("00002ACD-0000-1000-8000-00805F9B34FB"))) != null)
            {
                return "Treadmill";
            }
            else if (characteristics.FirstOrDefault(x => Guid.Parse(x.Uuid).Equals(
                Guid.Parse("00002ACE-0000-1000-8000-00805F9B34FB"))) != null)
            {
                return "CrossTrainer";
            }
            else if (characteristics.FirstOrDefault(x => Guid.Parse(x.Uuid).Equals(
                Guid.Parse("00002AD1-0000-1000-8000-00805F9B34FB"))) != null)
            {
                return "Rower";
            }
            else if (characteristics.FirstOrDefault(x => Guid.Parse(x.Uuid).Equals(
                Guid.Parse("00002AD2-0000-1000-8000-00805F9B34FB"))) != null)
            {
                return "IndoorBike";
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Uses the same lookup order as GetFTMSDeviceType, but each test costs one
        /// GetCharacteristicAsync call, and a match writes both the type and a DeviceID into the
        /// model. If nothing matches, MachineType and DeviceID keep whatever values the model
        /// already held.
        /// </summary>
        public static async Task<MachineModel> GetFTMSDeviceType2(IService service, MachineModel machineModel)
        {
            if (await service.GetCharacteristicAsync(Guid.Parse("00002ACD-0000-1000-8000-00805f9b34fb")) != null)
            {
                machineModel.MachineType = "Treadmill";
                machineModel.DeviceID = 65746;
            }
            else if (await service.GetCharacteristicAsync(Guid.Parse("00002ACE-0000-1000-8000-00805f9b34fb")) != null)
            {
                machineModel.MachineType = "CrossTrainer";
                machineModel.DeviceID = 1114144;
            }
            else if (await service.GetCharacteristicAsync(Guid.Parse("00002AD1-0000-1000-8000-00805f9b34fb")) != null)
            {
                machineModel.MachineType = "Rower";
                machineModel.DeviceID = 230;
            }
            else if (await service.GetCharacteristicAsync(Guid.Parse("00002AD2-0000-1000-8000-00805f9b34fb")) != null)
            {
                machineModel.MachineType = "IndoorBike";
                machineModel.DeviceID = 8454144;
            }

            // Only a treadmill gets HasIncline set to 1. Other types leave the field as it came
            // in.
            if (machineModel.MachineType.Equals("Treadmill"))
            {
                machineModel.HasIncline = 1;
            }

            return machineModel;
        }

        /// <summary>
        /// Reads the four FTMS supported-range characteristics (speed, incline, resistance level,
        /// power) into the model, each reply holding three 16-bit values: minimum, maximum and
        /// step. A missing characteristic is skipped and its fields stay as they were. One that
        /// exists but cannot be read makes the whole call return null, though fields set by earlier
        /// sections remain on the passed model.
        /// </summary>
        public static async Task<MachineModel> SetFTMSSupportRange(IService service, MachineModel machineModel)
        {
            try
            {
                ICharacteristic characteristic;

                #region Speed

                if ((characteristic =
                         await service.GetCharacteristicAsync(Guid.Parse("00002AD4-0000-1000-8000-00805f9b34fb"))) !=
                    null)
                {
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    // Speed is in 0.01 units. Example on a little-endian platform: reply 64 00 B0
                    // 04 0A 00 gives min 100 → 1, max 1200 → 12 and step 10 → 0.1. The casts to
                    // short drop the fraction, so a raw min of 150 gives 1, not 1.5, while the
                    // step stays fractional.
                    var v = await characteristic.ReadAsync();
                    machineModel.MinSpeed = (short) (BitConverter.ToInt16(v, 0) * 0.01);
                    machineModel.MaxSpeed = (short) (BitConverter.ToInt16(v, 2) * 0.01);
                    machineModel.DefaultSpeed = (short) (BitConverter.ToInt16(v, 0) * 0.01);
                    machineModel.MIncreSpeed = BitConverter.ToInt16(v, 4) * 0.01;
                    // Lists the four whole values just above the minimum: with min 1 the string is
                    // "2,3,4,5". These values are not checked against the maximum.
                    machineModel.Speed = string.Format("{0},{1},{2},{3}", machineModel.MinSpeed + 1,
                        machineModel.MinSpeed + 2, machineModel.MinSpeed + 3, machineModel.MinSpeed + 4);

                    // Keeps the range non-empty: a maximum that truncates to the minimum or below
                    // becomes min + 1.
                    if (machineModel.MaxSpeed <= machineModel.MinSpeed)
                        machineModel.MaxSpeed = (short?) (machineModel.MinSpeed + 1);
                }

                #endregion

                #region Incline

                if ((characteristic =
                         await service.GetCharacteristicAsync(Guid.Parse("00002AD5-0000-1000-8000-00805f9b34fb"))) !=
                    null)
                {
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    // Incline uses 0.1 units with byte casts. Example: a raw range of 0..150 with
                    // step 5 gives min 0, max 15 and step 0.5.
                    var v = await characteristic.ReadAsync();
                    machineModel.MinIncline = (byte) (BitConverter.ToInt16(v, 0) * 0.1);
                    machineModel.MaxIncline = (byte) (BitConverter.ToInt16(v, 2) * 0.1);
                    machineModel.DefaultIncline = (byte) (BitConverter.ToInt16(v, 0) * 0.1);
                    machineModel.MIncreIncline = BitConverter.ToInt16(v, 4) * 0.1;
                    machineModel.Incline = string.Format("{0},{1},{2},{3}", machineModel.MinIncline + 1,
                        machineModel.MinIncline + 2, machineModel.MinIncline + 3, machineModel.MinIncline + 4);

                    if (machineModel.MaxIncline <= machineModel.MinIncline)
                        machineModel.MaxIncline = (byte) (machineModel.MinIncline + 1);
                }

                #endregion

                #region Load

                if ((characteristic =
                         await service.GetCharacteristicAsync(Guid.Parse("00002AD6-0000-1000-8000-00805f9b34fb"))) !=
                    null)
                {
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    var v = await characteristic.ReadAsync();
                    machineModel.MinLoad = (byte) (BitConverter.ToInt16(v, 0) * 0.1);
                    machineModel.MaxLoad = (byte) (BitConverter.ToInt16(v, 2) * 0.1);
                    machineModel.DefaultLoad = (byte) (BitConverter.ToInt16(v, 0) * 0.1);
                    machineModel.MIncreLoad = BitConverter.ToInt16(v, 4) * 0.1;

                    // After scaling by 0.1, the maximum is divided by the step to turn it into a
                    // count of levels. Example: raw max 200 with raw step 5 gives 20 / 0.5 = 40
                    // levels, while a raw step of 10 leaves 20.
                    machineModel.MaxLoad = (byte?) ((double?) machineModel.MaxLoad / machineModel.MIncreLoad);
                    machineModel.Load = string.Format("{0},{1},{2},{3}", machineModel.MinLoad + 1,
                        machineModel.MinLoad + 2, machineModel.MinLoad + 3, machineModel.MinLoad + 4);

                    if (machineModel.MaxLoad <= machineModel.MinLoad)
                        machineModel.MaxLoad = (byte) (machineModel.MinLoad + 1);
                }

                #endregion

                #region Watt

                if ((characteristic =
                         await service.GetCharacteristicAsync(Guid.Parse("00002AD8-0000-1000-8000-00805f9b34fb"))) !=
                    null)
                {
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    // Power is read in whole watts with no scaling. Unlike the other sections, the
                    // default is fixed at 0 rather than copied from the minimum.
                    var v = await characteristic.ReadAsync();
                    machineModel.MinWatt = BitConverter.ToInt16(v, 0);
                    machineModel.MaxWatt = BitConverter.ToInt16(v, 2);

                    //TSoX用最大只要300
                    if (machineModel.MaxWatt > 300)
                    {
                        machineModel.MaxWatt = 300;
                    }

                    machineModel.DefaultWatt = 0;
                    machineModel.MIncreWatt = BitConverter.ToInt16(v, 4);
                    machineModel.Watt = string.Format("{0},{1},{2},{3}", machineModel.MinWatt + 1,
                        machineModel.MinWatt + 2, machineModel.MinWatt + 3, machineModel.MinWatt + 4);

                    if (machineModel.MaxWatt <= machineModel.MinWatt)
                        machineModel.MaxWatt = (short) (machineModel.MinWatt + 1);
                }

                #endregion

                return machineModel;
            }
            catch (Exception e)
            {
                // Any exception also ends in null. For example, a reply shorter than six bytes
                // makes BitConverter throw.
                return null;
            }
        }

        /// <summary>
        /// Builds the list for the device-info picker. Name and type come from the model; the
        /// Device Information characteristics (manufacturer, model number, serial, firmware and
        /// hardware revision) are then read as UTF-8 text and appended when present. Each item's
        /// Value is fixed by its kind (0 to 6), so a missing characteristic leaves a gap in the
        /// numbering rather than shifting later items.
        /// </summary>
        public static async Task<ObservableCollection<PickerItem>> GetFTMSDeviceInfo(IService service,
            MachineModel machineModel)
        {
            try
            {
                var infoItems = new ObservableCollection<PickerItem>
                {
                    new PickerItem
                    {
                        Name = Resources.AppResources.DeviceName,
                        SubName = machineModel.MachineName,
                        Value = 0
                    },
                    new PickerItem
                    {
                        Name = Resources.AppResources.DeviceType,
                        SubName = machineModel.MachineType,
                        Value = 1
                    }
                };

                ICharacteristic characteristic;

                characteristic = await
                    service.GetCharacteristicAsync(Guid.Parse("00002A29-0000-1000-8000-00805f9b34fb"));
                if (characteristic != null)
                {
                    // A characteristic that exists but cannot be read discards everything gathered
                    // so far and returns null, the same rule SetFTMSSupportRange follows.
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    var v = await characteristic.ReadAsync();
                    infoItems.Add(new PickerItem
                    {
                        Name = Resources.AppResources.DeviceManufacturer,
                        SubName = Encoding.UTF8.GetString(v),
                        Value = 2
                    });
                }

                characteristic = await
                    service.GetCharacteristicAsync(Guid.Parse("00002A24-0000-1000-8000-00805f9b34fb"));
                if (characteristic != null)
                {
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    var v = await characteristic.ReadAsync();
                    infoItems.Add(new PickerItem
                    {
                        Name = Resources.AppResources.DeviceModel,
                        SubName = Encoding.UTF8.GetString(v),
                        Value = 3
                    });
                }

                characteristic = await
                    service.GetCharacteristicAsync(Guid.Parse("00002A25-0000-1000-8000-00805f9b34fb"));
                if (characteristic != null)
                {
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    var v = await characteristic.ReadAsync();
                    infoItems.Add(new PickerItem
                    {
                        Name = Resources.AppResources.DeviceSerial,
                        SubName = Encoding.UTF8.GetString(v),
                        Value = 4
                    });
                }

                characteristic = await
                    service.GetCharacteristicAsync(Guid.Parse("00002A26-0000-1000-8000-00805f9b34fb"));
                if (characteristic != null)
                {
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    var v = await characteristic.ReadAsync();
                    infoItems.Add(new PickerItem
                    {
                        Name = Resources.AppResources.DeviceFirmwareVer,
                        SubName = Encoding.UTF8.GetString(v),
                        Value = 5
                    });
                }

                characteristic = await
                    service.GetCharacteristicAsync(Guid.Parse("00002A27-0000-1000-8000-00805f9b34fb"));
                if (characteristic != null)
                {
                    if (!characteristic.CanRead)
                    {
                        return null;
                    }

                    var v = await characteristic.ReadAsync();
                    infoItems.Add(new PickerItem
                    {
                        Name = Resources.AppResources.DeviceHardwareVer,
                        SubName = Encoding.UTF8.GetString(v),
                        Value = 6
                    });
                }

                return infoItems;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the Fitness Machine Feature characteristic from the Fitness Machine service and
        /// passes the raw bytes to FitnessMachineFeature for parsing. Any failure along the way,
        /// including a read error, yields null instead of an exception.
        /// </summary>
        public static async Task<FitnessMachineFeature> GetFitnessMachineFeature(IDevice connectedDevice)
        {
            try
            {
                var service = await connectedDevice.GetServiceAsync(Guid.Parse
                    ("00001826-0000-1000-8000-00805f9b34fb"));
                var characteristic = await service.GetCharacteristicAsync(Guid.Parse
                    ("00002acc-0000-1000-8000-00805f9b34fb"));

                if (!characteristic.CanRead)
                {
                    return null;
                }

                return new FitnessMachineFeature(await characteristic.ReadAsync());
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Any UUIDType other than exactly "Short" (case-sensitive) selects the long-UUID service.
        /// </summary>
        public static async Task<IService> GetLanteVioService(IDevice device, string UUIDType)
        {
            IService service;
            if (UUIDType.Equals("Short"))
            {
                service = await device.GetServiceAsync(UUIDs.SHORT_GATT_SERVICE);
            }
            else
            {
                service = await device.GetServiceAsync(UUIDs.LONG_GATT_SERVICE);
            }

            return service;
        }

        /// <summary>
        /// Refreshes both static characteristics from the given service, so the notify handler
        /// listens on the same service the request is written to. Any service whose Id is not the
        /// short one is treated as the long one.
        /// </summary>
        private static async Task SetLanteVioChara(IService service)
        {
            if (service.Id == UUIDs.SHORT_GATT_SERVICE)
            {
                charaNotify = await service.GetCharacteristicAsync(UUIDs.SHORT_GATT_NOTIFY_CHARACTERISTIC);
                charaWrite = await service.GetCharacteristicAsync(UUIDs.SHORT_GATT_WRITE_CHARACTERISTIC);
            }
            else
            {
                charaNotify = await service.GetCharacteristicAsync(UUIDs.LONG_GATT_NOTIFY_CHARACTERISTIC);
                charaWrite = await service.GetCharacteristicAsync(UUIDs.LONG_GATT_WRITE_CHARACTERISTIC);
            }
        }

        /// <summary>
        /// Refreshes only charaWrite. charaNotify keeps whatever the last query set, which
        /// write-only callers never subscribe to.
        /// </summary>
        private static async Task SetLanteVioWrite(IService service)
        {
            if (service.Id == UUIDs.SHORT_GATT_SERVICE)
            {
                charaWrite = await service.GetCharacteristicAsync(UUIDs.SHORT_GATT_WRITE_CHARACTERISTIC);
            }
            else
            {
                charaWrite = await service.GetCharacteristicAsync(UUIDs.LONG_GATT_WRITE_CHARACTERISTIC);
            }
        }

        /// <summary>
        /// Asks the machine for its meter ID with an A0 command and maps the ID to a type and
        /// DeviceID. Unknown IDs, and no reply within 5 s, fall back to IndoorBike.
        /// </summary>
        public static async Task<MachineModel> GetLanteVioDeviceType(IService service, MachineModel machineModel)
        {
            // Reset before subscribing, so a value left by an earlier exchange cannot end the wait
            // loop at once.
            MeterID = 200;

            await SetLanteVioChara(service);
            // StartCharaUpdate rethrows on failure, so a subscribe error leaves this method as an
            // exception and never reaches the fallback below.
            await StartCharaUpdate(charaNotify, LanteVioB0OnValueUpdated);

            // The A0 request carries meter ID 0, because the machine's real ID is not known yet.
            await charaWrite.WriteAsync(FitnessEx.ConvertToA0(0, 0));

            //Delay等待取得數據
            var waitEnd = DateTime.Now.AddSeconds(5);
            while (MeterID == 200 && DateTime.Now < waitEnd)
            {
                // On iOS, notifications are restarted on every 100 ms poll, about 50 times across
                // the 5 s window. Other platforms subscribe only once.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await charaNotify.StartUpdatesAsync();
                }
                await Task.Delay(100);
            }

            // Unsubscribing here stops a late B0 reply from changing MeterID after it has been
            // read.
            await StopCharaUpdate(charaNotify, LanteVioB0OnValueUpdated);

            // Stored before the switch, so after a timeout the model carries 200, and later vendor
            // frames send that value as the meter ID.
            machineModel.MeterID = MeterID;

            // Example: a reply with 230 at byte 3 gives Rower with DeviceID 230. A reply of 64
            // gives IndoorBike with a DeviceID different from the fallback, so the two IndoorBike
            // cases can still be told apart.
            switch (MeterID)
            {
                case 210:
                    machineModel.MachineType = "Treadmill";
                    machineModel.DeviceID = 65746;
                    break;
                case 32:
                    machineModel.MachineType = "CrossTrainer";
                    machineModel.DeviceID = 1114144;
                    break;
                case 230:
                    machineModel.MachineType = "Rower";
                    machineModel.DeviceID = 230;
                    break;
                case 64:
                    machineModel.MachineType = "IndoorBike";
                    machineModel.DeviceID = 2162752;
                    break;
                default:
                    machineModel.MachineType = "IndoorBike";
                    machineModel.DeviceID = 8454144;
                    break;
            }

            return machineModel;
        }

        /// <summary>
        /// Handler for the A0 reply. A reply that is null, comes back null from the checksum step,
        /// or is shorter than four bytes is ignored, and the wait goes on.
        /// </summary>
        private static void LanteVioB0OnValueUpdated(
            object sender,
            CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            var value = characteristicUpdatedEventArgs.Characteristic.Value;
            if (value == null)
            {
                return;
            }

            // May replace value through the out parameter, which is why value is checked for null
            // again afterward.
            FitnessEx.IsCheckSumString(value, out value);
            if (value == null || value.Length < 4)
            {
                return;
            }

            MeterID = value[3];
        }

        /// <summary>
        /// Needs MeterID from GetLanteVioDeviceType first, because the A1 request and the parsing
        /// branch both depend on it. Any exception returns null.
        /// </summary>
        public static async Task<MachineModel> GetLanteVioSupportRange(IService service, MachineModel machineModel)
        {
            try
            {
                // The empty array marks "no reply", so it must be reset before the request; a
                // stale reply from an earlier call would otherwise end the wait at once.
                B1Value = new byte[] { };

                await SetLanteVioChara(service);
                await StartCharaUpdate(charaNotify, LanteVioB1OnValueUpdated);

                // Unlike the device-type request, A1 carries the model's MeterID, which
                // GetLanteVioDeviceType must already have stored.
                await charaWrite.WriteAsync(FitnessEx.ConvertToA1(0, (byte)machineModel.MeterID));

                //Delay等待取得數據
                var waitEnd = DateTime.Now.AddSeconds(5);
                while (B1Value.Length == 0 && DateTime.Now < waitEnd)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await charaNotify.StartUpdatesAsync();
                    }
                    await Task.Delay(100);
                }

                // If the wait timed out, B1Value is still empty and the first index below throws,
                // which the catch turns into null. A reply too short for its branch ends the same
                // way: under 9 bytes for a treadmill, under 5 otherwise.
                await StopCharaUpdate(charaNotify, LanteVioB1OnValueUpdated);

                // Treadmill reply: speed min and max at bytes 4 and 5, incline min and max at
                // bytes 7 and 8, all in whole units, so each steps by one.
                if (machineModel.MeterID == (byte)FitnessTypes.Treadmill) //跑步機
                {
                    machineModel.MinSpeed = B1Value[4];
                    machineModel.MaxSpeed = B1Value[5];
                    machineModel.DefaultSpeed = B1Value[4];
                    machineModel.MIncreSpeed = 1;
                    machineModel.Speed = string.Format("{0},{1},{2},{3}", machineModel.MinSpeed + 1,
                        machineModel.MinSpeed + 2, machineModel.MinSpeed + 3, machineModel.MinSpeed + 4);

                    // Example: bytes 4 and 5 of 1 and 16 give Speed "2,3,4,5" and max 16. A max of
                    // 0 or 1 would be raised to 2.
                    if (machineModel.MaxSpeed <= machineModel.MinSpeed)
                        machineModel.MaxSpeed = (short?)(machineModel.MinSpeed + 1);


                    machineModel.MinIncline = B1Value[7];
                    machineModel.MaxIncline = B1Value[8];
                    machineModel.DefaultIncline = B1Value[7];
                    machineModel.MIncreIncline = 1;
                    machineModel.Incline = string.Format("{0},{1},{2},{3}", machineModel.MinIncline + 1,
                        machineModel.MinIncline + 2, machineModel.MinIncline + 3, machineModel.MinIncline + 4);

                    if (machineModel.MaxIncline <= machineModel.MinIncline)
                        machineModel.MaxIncline = (byte?)(machineModel.MinIncline + 1);
                }
                else
                {
                    // Every other machine takes only its maximum load level from byte 4. The load
                    // floor is fixed at 1 and power at 0..300 W, both stepping by one.
                    machineModel.MinLoad = 1;
                    // Example: a byte 4 of 24 gives load levels 1..24 and Load "2,3,4,5". A byte
                    // of 0 or 1 becomes 2.
                    machineModel.MaxLoad = B1Value[4];
                    machineModel.DefaultLoad = 0;
                    machineModel.MIncreLoad = 1;
                    machineModel.Load = string.Format("{0},{1},{2},{3}", machineModel.MinLoad + 1,
                        machineModel.MinLoad + 2, machineModel.MinLoad + 3, machineModel.MinLoad + 4);

                    if (machineModel.MaxLoad <= machineModel.MinLoad)
                        machineModel.MaxLoad = (byte)(machineModel.MinLoad + 1);


                    // These power values are constants, not read from the reply. The 300 W top
                    // matches the cap applied to FTMS machines.
                    machineModel.MinWatt = 0;
                    machineModel.MaxWatt = 300;
                    machineModel.DefaultWatt = 0;
                    machineModel.MIncreWatt = 1;
                    machineModel.Watt = string.Format("{0},{1},{2},{3}", machineModel.MinWatt + 1,
                        machineModel.MinWatt + 2, machineModel.MinWatt + 3, machineModel.MinWatt + 4);

                    if (machineModel.MaxWatt <= machineModel.MinWatt)
                        machineModel.MaxWatt = (short)(machineModel.MinWatt + 1);
                }

                return machineModel;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Handler for the A1 reply. Unlike the B0 handler it checks no length: any non-null result
        /// of the checksum step is accepted, and its size is tested only by the indexing in
        /// GetLanteVioSupportRange.
        /// </summary>
        private static void LanteVioB1OnValueUpdated(
            object sender,
            CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            var value = characteristicUpdatedEventArgs.Characteristic.Value;
            if (value == null)
            {
                return;
            }

            FitnessEx.IsCheckSumString(value, out value);
            if (value == null)
            {
                return;
            }

            // Assigning a new array, rather than filling the old one, is what makes B1Value.Length
            // non-zero and ends the poll loop.
            B1Value = value;
        }

        /// <summary>
        /// Starts a free workout. A treadmill gets A0, its user profile via A3, an A4 session setup
        /// of 12000 seconds and then AF; other machines get A0, an A5 reset and A2. Each write is
        /// awaited before the next, so the machine receives the frames in this order.
        /// </summary>
        public static async Task WriteLanteVioStart(IService service, MachineModel machineModel, Member member)
        {
            await SetLanteVioWrite(service);

            if (machineModel.MeterID == (byte)FitnessTypes.Treadmill)
            {
                await charaWrite.WriteAsync(FitnessEx.ConvertToA0(0, (byte)machineModel.MeterID));
                // Gender, height and weight are sent as single bytes, together with the birth
                // date.
                var infos = new byte[] { (byte)member.Gender, (byte)member.Height, (byte)member.Weight };
                await charaWrite.WriteAsync(FitnessEx.ConvertToA3TreadMill(FitnessSportMode.Other, member.Birth, infos, 0, (byte)machineModel.MeterID));

                var data = new TreadmillSportSetDataModel()
                {
                    ClientID = 0,
                    MeterID = (byte)machineModel.MeterID,
                    Second = 12000
                };

                await charaWrite.WriteAsync(FitnessEx.ConvertToA4(data));
                await charaWrite.WriteAsync(FitnessEx.ConvertToAF(0, (byte)machineModel.MeterID));
            }
            else
            {
                await charaWrite.WriteAsync(FitnessEx.ConvertToA0(0, (byte)machineModel.MeterID));
                await charaWrite.WriteAsync(FitnessEx.ConvertToA5(FitnessStartCommand.Reset, 0, (byte)machineModel.MeterID));
                await charaWrite.WriteAsync(FitnessEx.ConvertToA2(0, (byte)machineModel.MeterID));
            }
        }

        /// <summary>
        /// Starts a treadmill program. It sends the same A0 and A3 profile frames as the free start
        /// but in program mode, then the program tables (including A4) from
        /// WriteLanteVioA4A6A7A8A9AA, then AF. The machine type is not checked.
        /// </summary>
        public static async Task WriteLanteVioStart(IService service, MachineModel machineModel, Member member, List<TreadmillProgram> programs, int current, int target)
        {
            await SetLanteVioWrite(service);

            await charaWrite.WriteAsync(FitnessEx.ConvertToA0(0, (byte)machineModel.MeterID));
            var infos = new byte[] { (byte)member.Gender, (byte)member.Height, (byte)member.Weight };
            await charaWrite.WriteAsync(FitnessEx.ConvertToA3TreadMill(FitnessSportMode.TreadmillProgram, member.Birth, infos, 0, (byte)machineModel.MeterID));

            await WriteLanteVioA4A6A7A8A9AA(programs, machineModel, current, target);

            await charaWrite.WriteAsync(FitnessEx.ConvertToAF(0, (byte)machineModel.MeterID));
        }

        /// <summary>
        /// Starts a power-controlled session: A0, then A3 in watt mode, then an A5 reset and A2,
        /// the same closing pair as the non-treadmill free start.
        /// </summary>
        public static async Task WriteLanteVioStart_WattMode(IService service, MachineModel machineModel)
        {
            await SetLanteVioWrite(service);

            await charaWrite.WriteAsync(FitnessEx.ConvertToA0(0, (byte)machineModel.MeterID));

            await charaWrite.WriteAsync(FitnessEx.ConvertToA3(FitnessSportMode.Watt, 0, (byte)machineModel.MeterID));
            await charaWrite.WriteAsync(FitnessEx.ConvertToA5(FitnessStartCommand.Reset, 0, (byte)machineModel.MeterID));
            await charaWrite.WriteAsync(FitnessEx.ConvertToA2(0, (byte)machineModel.MeterID));
        }

        /// <summary>
        /// A treadmill is stopped with A5 Stop followed by AF. Other machines get A5 Pause before
        /// A5 Stop.
        /// </summary>
        public static async Task WriteLanteVioStop(IService service, MachineModel machineModel)
        {

            await SetLanteVioWrite(service);

            if (machineModel.MeterID == (byte)FitnessTypes.Treadmill)
            {
                await charaWrite.WriteAsync(FitnessEx.ConvertToA5(FitnessStartCommand.Stop, 0, (byte)machineModel.MeterID));
                await charaWrite.WriteAsync(FitnessEx.ConvertToAF(0, (byte)machineModel.MeterID));
            }
            else
            {
                await charaWrite.WriteAsync(FitnessEx.ConvertToA5(FitnessStartCommand.Pause, 0, (byte)machineModel.MeterID));
                await charaWrite.WriteAsync(FitnessEx.ConvertToA5(FitnessStartCommand.Stop, 0, (byte)machineModel.MeterID));
            }
        }

        /// <summary>
        /// Lookup and write errors are printed to the console and swallowed, so callers never see a
        /// failed A2.
        /// </summary>
        public static async Task WriteLanteVioA2(IService service, MachineModel machineModel)
        {
            try
            {
                await SetLanteVioWrite(service);
                await charaWrite.WriteAsync(FitnessEx.ConvertToA2(0, (byte)machineModel.MeterID));


            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.ToString());
            }
        }

        /// <summary>
        /// Like WriteLanteVioA2, failures are only printed. The command can be any
        /// FitnessStartCommand, such as the Reset, Pause and Stop sent by the start and stop
        /// methods.
        /// </summary>
        public static async Task WriteLanteVioA5(IService service, MachineModel machineModel, FitnessStartCommand command)
        {
            try
            {
                await SetLanteVioWrite(service);
                await charaWrite.WriteAsync(FitnessEx.ConvertToA5(command, 0, (byte)machineModel.MeterID));


            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.ToString());
            }
        }

        /// <summary>
        /// Sends one A6 frame with the load level. Unlike the A2 and A5 writers it has no catch, so
        /// lookup and write errors reach the caller.
        /// </summary>
        public static async Task WriteLanteVioLoad(IService service, MachineModel machineModel, byte load)
        {
            await SetLanteVioWrite(service);
            await charaWrite.WriteAsync(FitnessEx.ConvertToA6(load, 0, (byte)machineModel.MeterID));
        }

        /// <summary>
        /// Sends the target power as an A8 frame. Errors propagate, as in WriteLanteVioLoad.
        /// </summary>
        public static async Task WriteLanteVioWatt(IService service, MachineModel machineModel, short watt)
        {
            await SetLanteVioWrite(service);
            await charaWrite.WriteAsync(FitnessEx.ConvertToA8(watt, 0, (byte)machineModel.MeterID));
        }

        /// <summary>
        /// Packs the program segments that remain after second "current" into the vendor tables.
        /// A6/A7 hold speed, A8 holds incline, and A9/AA hold segment durations, with each table
        /// limited by its 24-byte frame. The caller's list keeps its order, but the matched
        /// segment's Seconds is overwritten with current.
        /// </summary>
        public static async Task WriteLanteVioA4A6A7A8A9AA(List<TreadmillProgram> programs, MachineModel machineModel, int current, int target)
        {
            #region 計算要寫入跑步機的Data值

            // Walks the program from its last segment backward, collecting every segment that
            // starts after current and stopping at the one already in progress. Example: starts 0,
            // 60 and 120 with current 70 give a list of [120, 70], newest first, with the 60
            // segment moved to start at 70. If no segment starts at or before current, every
            // segment is collected unchanged.
            var list = new List<TreadmillProgram>();
            foreach (var item in Enumerable.Reverse(programs))
            {
                if (item.Seconds <= current)
                {
                    item.Seconds = current;
                    list.Add(item);
                    break;
                }
                else
                {
                    list.Add(item);
                }
            }

            // An empty program writes nothing at all, not even A4.
            if (list.Count() == 0)
            {
                return;
            }

            // Every frame begins with F0, the command byte, 00 and the meter ID, which sits at
            // byte 3, the same position the B0 handler reads it from. A4 is 15 bytes; each table
            // is 24 bytes, leaving 20 data bytes after the four-byte header.
            var A4Data = new byte[15];
            var A6Data = new byte[24];
            var A7Data = new byte[24];
            var A8Data = new byte[24];
            var A9Data = new byte[24];
            var AAData = new byte[24];

            //prefix
            A4Data[0] = 0xF0;
            A4Data[1] = 0xA4;
            A4Data[2] = 0x00;
            A4Data[3] = (byte)machineModel.MeterID;
            A4Data[4] = 0xC8;//fixed

            A6Data[0] = 0xF0;
            A6Data[1] = 0xA6;
            A6Data[2] = 0x00;
            A6Data[3] = (byte)machineModel.MeterID;

            A7Data[0] = 0xF0;
            A7Data[1] = 0xA7;
            A7Data[2] = 0x00;
            A7Data[3] = (byte)machineModel.MeterID;

            A8Data[0] = 0xF0;
            A8Data[1] = 0xA8;
            A8Data[2] = 0x00;
            A8Data[3] = (byte)machineModel.MeterID;

            A9Data[0] = 0xF0;
            A9Data[1] = 0xA9;
            A9Data[2] = 0x00;
            A9Data[3] = (byte)machineModel.MeterID;

            AAData[0] = 0xF0;
            AAData[1] = 0xAA;
            AAData[2] = 0x00;
            AAData[3] = (byte)machineModel.MeterID;

            // index is a segment's slot counted from the current segment (slot 0). Because the
            // list runs newest first, slots are filled from the highest down. Slots 0-9 go to A6
            // (speed) and A9 (time), slots 10-19 to A7 and AA, each taking two bytes at pos + 4
            // and pos + 5. A8 keeps one incline byte per slot at index + 4, so at most 20 slots
            // fit.
            var count = list.Count();
            var index = count - 1;

            var targetTime = target;
            byte speed_f = 0;
            byte speed_l = 0;
            byte incline = 0;
            byte c_m = 0;
            byte c_s = 0;

            var pos = 0;
            // The starting pos is the byte offset of the highest slot within its own table: slot
            // count - 1, less 10 when it falls in A7/AA. Example: count 2 gives pos 2 in A6; count
            // 12 gives pos 2 in A7.
            if (count > 10) pos = (count - 11) * 2;
            else pos = (count - 1) * 2;

            foreach (var item in list)
            {
                // A segment lasts from its start to the start of the next later segment, which the
                // previous pass left in targetTime; the newest segment runs to target. With target
                // 180: 180 - 120 = 60 s, then 120 - 70 = 50 s.
                int time = (targetTime - item.Seconds);
                int speed = item.Speed * 10;

                // Speed times 10 is split into hundreds and remainder. Example: Speed 65 gives
                // 650, sent as 6 and 50.
                speed_f = (byte)(speed / 100);
                speed_l = (byte)(speed % 100);
                incline = item.Incline;

                // The duration is sent as minutes and seconds: 60 s becomes 1 and 0, and 50 s
                // becomes 0 and 50.
                c_m = (byte)(time / 60);
                c_s = (byte)(time % 60);

                if (index < 10)
                {
                    A6Data[pos + 4] = speed_f;
                    A6Data[pos + 5] = speed_l;
                    A9Data[pos + 4] = c_m;
                    A9Data[pos + 5] = c_s;
                }
                else
                {
                    A7Data[pos + 4] = speed_f;
                    A7Data[pos + 5] = speed_l;
                    AAData[pos + 4] = c_m;
                    AAData[pos + 5] = c_s;
                }

                A8Data[index + 4] = incline;

                pos = pos - 2;
                index--;

                // Going from slot 10 down to slot 9 moves from the start of A7 back to the end of
                // A6, where slot 9 sits at offset 18. The reset to 0 at index 10 gives the same
                // offset that counting down already reaches.
                if (index == 10) pos = 0;
                if (index == 9) pos = 18;

                //目標的秒數
                targetTime = item.Seconds;
            }

            //speed
            speed_f = (byte)(list.FirstOrDefault().Speed * 10 / 100);
            // The padding takes its speed and incline from the first list entry, which is the
            // program's last segment.
            speed_l = (byte)(list.FirstOrDefault().Speed * 10 % 100);
            //incline
            incline = list.FirstOrDefault().Incline;

            // Fills every slot after the real segments, from count up to 19, with the last
            // segment's speed and incline and a duration of 0 min 30 s. The loop runs from 4 +
            // count to 23, so it makes exactly 20 - count passes. Example: count 2 pads slots
            // 2-19, switching to A7 and AA at slot 10.
            pos = count * 2;
            index = count;
            if (count >= 10) pos = (count - 10) * 2;
            else pos = (count) * 2;

            for (int i = (4 + count); i < 24; i++)
            {
                if (index < 10)
                {
                    A6Data[pos + 4] = speed_f;
                    A6Data[pos + 5] = speed_l;
                    A9Data[pos + 4] = 0;
                    A9Data[pos + 5] = 30;
                }
                else
                {
                    A7Data[pos + 4] = speed_f;
                    A7Data[pos + 5] = speed_l;
                    AAData[pos + 4] = 0;
                    AAData[pos + 5] = 30;
                }

                A8Data[index + 4] = incline;

                pos = pos + 2;
                index++;
                if (index == 10) pos = 0;
            }

            #endregion

            // A4 goes first, then the five tables in a fixed order. Each frame is passed through
            // ToByteArrayWithCheckSum before it is written.
            await charaWrite.WriteAsync(FitnessEx.ToByteArrayWithCheckSum(A4Data));
            await charaWrite.WriteAsync(FitnessEx.ToByteArrayWithCheckSum(A6Data));
            await charaWrite.WriteAsync(FitnessEx.ToByteArrayWithCheckSum(A7Data));
            await charaWrite.WriteAsync(FitnessEx.ToByteArrayWithCheckSum(A8Data));
            await charaWrite.WriteAsync(FitnessEx.ToByteArrayWithCheckSum(A9Data));
            await charaWrite.WriteAsync(FitnessEx.ToByteArrayWithCheckSum(AAData));
        }

        /// <summary>
        /// Connects to a previously known device by its stored Guid while a progress dialog with a
        /// cancel button is shown. Cancelling the dialog cancels the token passed to the connect
        /// call. That case and any other connect error are traced and return null.
        /// </summary>
        public static async Task<IDevice> GetMachine(MachineModel machineModel)
        {
            var tokenSource = new CancellationTokenSource();
            var d1 = CrossBluetoothLE.Current.Adapter;
            IDevice d2 = null;
            try
            {
                ProgressDialogConfig config = new ProgressDialogConfig()
                {
                    Title = "Connecting to '" + machineModel.MachineName + "'",
                    CancelText = "取消",
                    IsDeterministic = false,
                    OnCancel = tokenSource.Cancel
                };

                using (IProgressDialog progress = UserDialogs.Instance.Progress(config))
                {
                    progress.Show();
                    // ConnectParameters(true, true) asks Plugin.BLE for auto-connect and forced
                    // BLE transport.
                    d2 = await d1.ConnectToKnownDeviceAsync(machineModel.MachineGuid,
                        new ConnectParameters(true, true), tokenSource.Token);
                }

                return d2;
            }
            catch (Exception ee)
            {
                Trace.Message(ee.Message);
                d2 = null;
                return null;
            }
            finally
            {
                // Runs on every path, so the dialog is hidden and the token source disposed
                // whether the connect succeeded, failed or was cancelled.
                UserDialogs.Instance.HideLoading();
                tokenSource.Dispose();
                tokenSource = null;
            }
        }

        private static async Task StartCharaUpdate(ICharacteristic characteristic,
            EventHandler<CharacteristicUpdatedEventArgs> eventHandler)
        {
            try
            {
                // Removing the handler before adding it stops a repeated call from attaching it
                // twice, which would deliver each reply to the handler twice.
                characteristic.ValueUpdated -= eventHandler;
                characteristic.ValueUpdated += eventHandler;
                await characteristic.StartUpdatesAsync();
            }
            catch (Exception e)
            {
                // Errors are shown to the user and then rethrown, so callers do not go on to
                // wait for replies that cannot arrive.
                await UserDialogs.Instance.AlertAsync(e.Message);
                throw;
            }
        }

        private static async Task StopCharaUpdate(ICharacteristic characteristic,
            EventHandler<CharacteristicUpdatedEventArgs> eventHandler)
        {
            try
            {
                // Detaching first means no further reply reaches the shared fields, even if
                // stopping the updates fails.
                characteristic.ValueUpdated -= eventHandler;
                await characteristic.StopUpdatesAsync();
            }
            catch (Exception e)
            {
                // Stop errors are shown but not rethrown, so a reply already received is still
                // used by the caller.
                await UserDialogs.Instance.AlertAsync(e.Message);
            }
        }
    }
}
