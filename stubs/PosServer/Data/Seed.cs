// Part of the stand-in for the POS back-end (which can't be had here): the shape of seed.json
// and where it is found. Lists use the client's names; the few seed-only shapes (security
// groups with their rights, forced-modifier templates by level, sale types with the
// configuration names that show them) are turned into client rows by PosStore.
using System.Reflection;
using System.Text.Json;
using PosServer.Wire;

namespace PosServer.Data
{
    public sealed class ServerInfo
    {
        /// <summary>The app version (AppSettings.Version) this server expects in Global/sayHello.</summary>
        public int AppVersion { get; set; } = 3;
        public string? VersionPOS { get; set; }
        /// <summary>Prefix of the WorkstationCode given to a newly registered device.</summary>
        public string WorkstationCodePrefix { get; set; } = "TAB";
    }

    public sealed class SecurityGroupSeed
    {
        public int SecurityGroupID { get; set; }
        public string? SecurityGroupName { get; set; }
        public string? Description { get; set; }
        /// <summary>Right numbers (Utility/Enum/ePermission.cs) granted to the group.</summary>
        public List<int> RightIDs { get; set; } = new List<int>();
    }

    public sealed class ForceModifierChoiceSeed
    {
        public string SubItemID { get; set; } = string.Empty;
        public int MinQty { get; set; }
        public int MaxQty { get; set; } = 1;
    }

    public sealed class ForceModifierLevelSeed
    {
        public string LevelID { get; set; } = string.Empty;
        public string? LevelDescription { get; set; }
        public int LevelMinQty { get; set; }
        public int LevelMaxQty { get; set; } = 1;
        public bool AllowSkip { get; set; }
        public bool JumpWhenMax { get; set; }
        public List<ForceModifierChoiceSeed> Items { get; set; } = new List<ForceModifierChoiceSeed>();
    }

    public sealed class ForceModifierTemplateSeed
    {
        public string ForceModifierTemplateID { get; set; } = string.Empty;
        public string? TemplateName { get; set; }
        public string? Description { get; set; }
        public List<ForceModifierLevelSeed> Levels { get; set; } = new List<ForceModifierLevelSeed>();
    }

    public sealed class SaleTypeSeed
    {
        public string SaleTypeID { get; set; } = string.Empty;
        public string? Name { get; set; }
        public int SaleReceiptType { get; set; }
        /// <summary>HideFeatureValue.* configuration: "1" = shown.</summary>
        public string? VisibleConfig { get; set; }
        /// <summary>Shown whatever VisibleConfig says (the client does this for Dine In).</summary>
        public bool AlwaysVisible { get; set; }
        /// <summary>SystemConfigValue.InsertNote* configuration: the ticket note.</summary>
        public string? TicketNoteConfig { get; set; }
        /// <summary>Icon file served under BraroLioService/Theme/Button/ (sale types 7-12).</summary>
        public string? Icon { get; set; }
    }

    public sealed class SeedData
    {
        public ServerInfo Server { get; set; } = new ServerInfo();
        public List<StoreModel> Stores { get; set; } = new List<StoreModel>();
        public List<WorkstationModel> Workstations { get; set; } = new List<WorkstationModel>();
        public List<TerminalDetails> TerminalDetails { get; set; } = new List<TerminalDetails>();
        public List<SecurityGroupSeed> EmployeeSecurityGroups { get; set; } = new List<SecurityGroupSeed>();
        public List<EmployeeModel> Employees { get; set; } = new List<EmployeeModel>();
        public List<Category> Category { get; set; } = new List<Category>();
        public List<Item> Items { get; set; } = new List<Item>();
        public List<ItemDepartmentModifiers> ItemDepartmentModifiers { get; set; } = new List<ItemDepartmentModifiers>();
        public List<ForceModifierTemplateSeed> ForceModifierTemplates { get; set; } = new List<ForceModifierTemplateSeed>();
        public List<Area> Areas { get; set; } = new List<Area>();
        public List<Table> Tables { get; set; } = new List<Table>();
        public List<TaxCode> TaxCodes { get; set; } = new List<TaxCode>();
        public List<TaxCodeDetail> TaxCodeDetails { get; set; } = new List<TaxCodeDetail>();
        public List<TaxAuthority> TaxAuthorities { get; set; } = new List<TaxAuthority>();
        public List<Configuration> Configuration { get; set; } = new List<Configuration>();
        public List<SaleTypeSeed> SaleTypes { get; set; } = new List<SaleTypeSeed>();
        public List<TimeCategoryAndDetail> TimeCategoryAndDetail { get; set; } = new List<TimeCategoryAndDetail>();
        public List<AutoSendMesssage> AutoSendMesssage { get; set; } = new List<AutoSendMesssage>();
        public List<CardSeed> Cards { get; set; } = new List<CardSeed>();
        public List<EmployeeRoleSeed> EmployeeRoles { get; set; } = new List<EmployeeRoleSeed>();
        public List<PrinterModel> Printers { get; set; } = new List<PrinterModel>();

        public const string FileName = "seed.json";

        /// <summary>
        /// Reads the seed: the given path, else seed.json next to the assembly (also when the
        /// project is referenced by a test project), else in the working directory or
        /// stubs/PosServer below it.
        /// </summary>
        public static SeedData Load(string? path = null)
        {
            var candidates = new List<string>();
            if (!string.IsNullOrEmpty(path))
            {
                candidates.Add(path);
            }
            else
            {
                candidates.Add(Path.Combine(AppContext.BaseDirectory, FileName));
                var assemblyDir = Path.GetDirectoryName(typeof(SeedData).Assembly.Location);
                if (!string.IsNullOrEmpty(assemblyDir))
                {
                    candidates.Add(Path.Combine(assemblyDir, FileName));
                }
                candidates.Add(Path.Combine(Directory.GetCurrentDirectory(), FileName));
                candidates.Add(Path.Combine(Directory.GetCurrentDirectory(), "stubs", "PosServer", FileName));
            }
            var found = candidates.FirstOrDefault(File.Exists);
            if (found == null)
            {
                throw new FileNotFoundException("PosServer seed not found; looked at: " + string.Join(", ", candidates));
            }
            var seed = JsonSerializer.Deserialize<SeedData>(File.ReadAllText(found), Replies.Input)
                ?? throw new InvalidDataException($"{found} is empty");
            if (seed.Stores.Count == 0)
            {
                throw new InvalidDataException($"{found} has no store");
            }
            return seed;
        }
    }
}
