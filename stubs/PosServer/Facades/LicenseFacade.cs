// Part of the stand-in for the POS back-end (which can't be had here): the licence calls
// (LicenseFacade/CheckLicense and the phone request GenerateLicenseKey). This server grants no
// licence: every request is recorded and refused, and no key is ever sent.
using System.Text.Json.Nodes;
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class LicenseFacade
    {
        public const string Name = "LicenseFacade";

        /// <summary>eLicenseStatus.Locked (Utility/Enum/eLicenseStatus.Qorder.cs).</summary>
        private const int Locked = 3;

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "CheckLicense", CheckLicense);
            dispatcher.Add(PhoneRequests.Facade, "GenerateLicenseKey", GenerateLicenseKey);
        }

        /// <summary>
        /// Session, Workstation, LicenseDataTable (DeviceID, DeviceName, StoreID, ProductID).
        /// Reply: ERROR_TABLE LIC0001 and a License row with ProductStatus Locked and no Key.
        /// </summary>
        private static object CheckLicense(PosRequest request)
        {
            var row = request.FirstRow("LicenseDataTable");
            var entry = new LicenceRequest
            {
                Time = DateTime.Now,
                Kind = "CheckLicense",
                DeviceID = Cell.String(row, "DeviceID"),
                DeviceName = Cell.String(row, "DeviceName"),
                StoreID = Cell.String(row, "StoreID") ?? request.FindValue("StoreID", "Workstation"),
                WorkstationID = Cell.String(request.FirstRow("Workstation"), "WorkstationID"),
            };
            return Refuse(request.Data, entry);
        }

        /// <summary>
        /// Payload: the client's LicenseModel(2, deviceId) as JSON (its property names are not
        /// known, so the device ID is taken from any property whose name mentions "Device").
        /// Reply: as CheckLicense, never a key.
        /// </summary>
        private static object GenerateLicenseKey(PosRequest request)
        {
            string? deviceId = null;
            if (request.Json != null)
            {
                deviceId = FindDeviceId(request.Json);
            }
            var entry = new LicenceRequest
            {
                Time = DateTime.Now,
                Kind = "GenerateLicenseKey",
                DeviceID = deviceId,
            };
            return Refuse(request.Data, entry);
        }

        private static string? FindDeviceId(JsonObject json)
        {
            foreach (var pair in json)
            {
                if (pair.Key.Contains("Device", StringComparison.OrdinalIgnoreCase) && pair.Value is JsonValue value)
                {
                    return value.ToString();
                }
                if (pair.Value is JsonArray array && array.FirstOrDefault() is JsonObject row)
                {
                    var inner = FindDeviceId(row);
                    if (inner != null)
                    {
                        return inner;
                    }
                }
            }
            return null;
        }

        private static object Refuse(PosStore data, LicenceRequest entry)
        {
            lock (data.Sync)
            {
                data.LicenceRequests.Add(entry);
            }
            var device = string.IsNullOrEmpty(entry.DeviceID) ? "(no device ID)" : entry.DeviceID;
            Console.WriteLine($"[PosServer] licence refused ({entry.Kind}) for device {device}");
            return new Dictionary<string, object?>
            {
                ["ERROR_TABLE"] = Replies.Errors("LIC0001", $"License refused for device {device}: this server grants no licence"),
                ["License"] = new[]
                {
                    new
                    {
                        entry.DeviceID,
                        entry.DeviceName,
                        entry.StoreID,
                        entry.WorkstationID,
                        ProductStatus = Locked,
                        ProductStatusName = "Locked",
                        Key = (string?)null,
                    },
                },
            };
        }
    }
}
