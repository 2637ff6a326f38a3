// Part of the stand-in for the POS back-end (which can't be had here): the rows it keeps and
// sends. Property names and types are those the client's classes read (001_SolroNia/src/Model,
// Models, and gaps/own_types.md for the classes that are missing there); they are written to
// JSON exactly as declared here, so lower-case names such as Category.id are deliberate.
namespace PosServer.Data
{
    /// <summary>StoreModel: echoed back by the client in every "Store" table.</summary>
    public sealed class StoreModel
    {
        public string StoreID { get; set; } = string.Empty;
        public string? StoreName { get; set; }
        public string? StoreStreet { get; set; }
        public string? StoreCity { get; set; }
        public string? StoreState { get; set; }
        public string? StoreZipCode { get; set; }
        public string? StorePhone1 { get; set; }
    }

    /// <summary>WorkstationModel (AppSettings.WorkStation), plus the device it was registered for.</summary>
    public sealed class WorkstationModel
    {
        public const string EmptyGuid = "00000000-0000-0000-0000-000000000000";

        public string WorkstationID { get; set; } = string.Empty;
        public string? WorkstationCode { get; set; }
        public string? WorkstationName { get; set; }
        public string? Description { get; set; }
        public string? IPAddress { get; set; }
        public string? Printer1Name { get; set; }
        public bool IsUsed { get; set; }
        public string? StoreID { get; set; }
        public bool UsingTable { get; set; }
        public string TableID { get; set; } = EmptyGuid;
        public string TerminalDetailID { get; set; } = EmptyGuid;
        public bool IsCredit { get; set; }
        public string? MerchantID { get; set; }
        public string? SerialNumber { get; set; }
        public string? TerminalIPAddress { get; set; }
        public bool IsUseCreditCardVitural { get; set; }
        /// <summary>IDeviceService.GetDeviceID() of the device this record belongs to.</summary>
        public string? DeviceID { get; set; }
        public string? DeviceType { get; set; }

        public WorkstationModel Copy()
        {
            return (WorkstationModel)MemberwiseClone();
        }
    }

    /// <summary>Models.EmployeeModel (login reply) and Model.Employee (menu download).</summary>
    public sealed class EmployeeModel
    {
        public int EmployeeID { get; set; }
        public string? EmployeeCode { get; set; }
        public string? EmployeeCard { get; set; }
        public string? LoginName { get; set; }
        public string? LoginPassword { get; set; }
        public double CommissionRate { get; set; }
        public string? EmployeeFirstName { get; set; }
        public string? EmployeeMiddleName { get; set; }
        public string? EmployeeLastName { get; set; }
        public string? EmployeePhone1 { get; set; }
        public string? EmployeePhone2 { get; set; }
        public string? EmployeeEmail { get; set; }
        public string? EmployeeAddress { get; set; }
        public string? EmployeeCity { get; set; }
        public string? EmployeeState { get; set; }
        public string? EmployeeCountry { get; set; }
        public string? EmployeeZipCode { get; set; }
        public string? Description { get; set; }
        public string? FullName { get; set; }
        public string? Address { get; set; }
        public bool IsSalePerson { get; set; }
        public string? BirthDate { get; set; }
        public string? StartWorkDate { get; set; }
        public bool Enable { get; set; }
        public string? StoreID { get; set; }
        public string? StoreName { get; set; }
        public int ScheduleIndex { get; set; }
        public double HourlyWage { get; set; }
        public string? EmployeeImage { get; set; }
        public bool IsHourlyWage { get; set; }
        public bool IsDailyOverTime { get; set; }
        public int DailyOverTimeWorkedPeriod { get; set; }
        public bool IsCommission { get; set; }
        public bool IsPaidRestBreak { get; set; }
        public int RestBreakWorkedPeriod { get; set; }
        public int RestBreakLength { get; set; }
        public bool IsSimpleMealBreak { get; set; }
        public int MealBreakWorkedPeriod { get; set; }
        public int MealBreakLength { get; set; }
        public double HourlyWageOT { get; set; }
        public bool IsAutoClockOut { get; set; }
        public string? MaximumAutoClockOut { get; set; }
        public bool IsRestBreak { get; set; }
        public bool IsMealBreak { get; set; }
        public string? SecurityGroupID { get; set; }
        public string? SecurityGroupName { get; set; }
        public string? FullName2 { get; set; }
        public bool DoNotAllowUserToClockOutBeforeCloseAllTickets { get; set; }
        public string? FingerPrintID { get; set; }
        public string? FingerPrintIDImage { get; set; }
        public string? FingerPrintID2 { get; set; }
        public string? FingerPrintID2Image { get; set; }
        public string? Language { get; set; }
        public int CurrentRolesID { get; set; }
        public bool IsUsingRoleWage { get; set; }
        public string? WorkstationID { get; set; }

        public EmployeeModel Copy()
        {
            return (EmployeeModel)MemberwiseClone();
        }
    }

    /// <summary>
    /// Model.EmployeeSecurityGroup: which security group an employee is in (one row per
    /// employee); SecurityGroupName is sent as well for readability.
    /// </summary>
    public sealed class EmployeeSecurityGroup
    {
        public string EmployeeSecurityGroupID { get; set; } = string.Empty;
        public int EmployeeID { get; set; }
        public int? SecurityGroupID { get; set; }
        public string? SecurityGroupName { get; set; }
    }

    /// <summary>Model.SecurityGroupRightDetails; also the element of the login reply's Rights.</summary>
    public sealed class SecurityGroupRightDetails
    {
        public string RightDetailsID { get; set; } = string.Empty;
        public int? RightID { get; set; }
        public int? SecurityGroupID { get; set; }
    }

    /// <summary>SessionModel.</summary>
    public sealed class SessionModel
    {
        public string SessionID { get; set; } = string.Empty;
    }

    /// <summary>Model.Category.</summary>
    public sealed class Category
    {
        public int id { get; set; }
        public string? Code { get; set; }
        public string? name { get; set; }
        public string? TaxCode { get; set; }
        public double Margin { get; set; }
        public double Markup { get; set; }
        public string? Description { get; set; }
        public int Level { get; set; }
        public string? TaxCodeID { get; set; }
        public int ParentDeptID { get; set; }
        public int ChildDeptID { get; set; }
        public int range { get; set; }
        public int KitchenID { get; set; }
        public string? BackgroundColor { get; set; }
        public string? TextColor { get; set; }
        public string? Font { get; set; }
        public int ButtonHeight { get; set; }
        public int ButtonWidth { get; set; }
        public int visible { get; set; }
        public bool? IsShowOnPOS { get; set; }
        public bool? IsShowOnSelfOrder { get; set; }
        public bool? IsShowOnQuickService { get; set; }
        public bool? IsShowOnFullService { get; set; }
        public bool? IsShowOnDoorDash { get; set; }
        public bool? IsShowOnGrubHub { get; set; }
        public bool? IsShowOnUberEat { get; set; }
        public bool? IsShowOnDelivery { get; set; }
        public bool? IsShowOnPostmates { get; set; }
        public bool? IsShowOnBento { get; set; }
        public bool? IsShowOnBentocart { get; set; }
        public bool? IsShowOnFuanTuan { get; set; }
        public bool? IsShowOnTock { get; set; }
        public bool? IsShowOnTuango { get; set; }
        public bool? IsShowOnWalkin { get; set; }
    }

    /// <summary>Model.Item. ForcedModifier is a JSON string (list of ForcedModifier rows).</summary>
    public sealed class Item
    {
        public string ItemID { get; set; } = string.Empty;
        public string? TaxCodeID { get; set; }
        public int DepartmentID { get; set; }
        public string? Description1 { get; set; }
        public string? Description2 { get; set; }
        public string? Description3 { get; set; }
        public string? LookupCode { get; set; }
        public bool Taxable { get; set; }
        public decimal RegularPrice { get; set; }
        public string? ItemName { get; set; }
        public decimal ItemCost { get; set; }
        public int DeptDeptID { get; set; }
        public DateTime DateCreated { get; set; }
        public int ItemOrder { get; set; }
        public string? ForcedModifier { get; set; }
        public string? ShortDescription { get; set; }
        public string? TaxCodeIDFullService { get; set; }
        public bool ChangePrice { get; set; }
        public bool IsDefault { get; set; }
        public string? DetailDescription { get; set; }
        public string? ForceModifierTemplateID { get; set; }
        public int CategoryRange { get; set; }
        public int CategoryVisible { get; set; }
        public string? Image { get; set; }
        public string? BackgroundColor { get; set; }
        public int? Indent { get; set; }
        public string? ItemTypeCode { get; set; }
        public string? DetailImage { get; set; }
        public bool IsVisible { get; set; }
        public Guid? ServiceChargeTemplateID { get; set; }
        public int? ServiceChargeTypeForItems { get; set; }
        public decimal? ServiceChargeValueForItems { get; set; }
        public string? TaxCodeIDDoorDash { get; set; }
        public string? TaxCodeIDGrubHub { get; set; }
        public string? TaxCodeIDUberEat { get; set; }
        public string? TaxCodeIDDelivery { get; set; }
        public string? TaxCodeIDPostmates { get; set; }
        public string? TaxCodeIDBento { get; set; }
        public string? TaxCodeIDBentocart { get; set; }
        public string? TaxCodeIDFuantuan { get; set; }
        public string? TaxCodeIDTock { get; set; }
        public string? TaxCodeIDTuango { get; set; }
        public string? TaxCodeIDWalkin { get; set; }
        public string? UseImageByType { get; set; }
        public string? VisibleImgButton { get; set; }
        public string? VisibleImgDetail { get; set; }
        public bool? IsModifierCombine { get; set; }
        public bool? IsOverwritePrintModifier { get; set; }

        public Item Copy()
        {
            return (Item)MemberwiseClone();
        }
    }

    /// <summary>Model.ItemDepartmentModifiers: the items of DepartmentID are optional modifiers of ItemID.</summary>
    public sealed class ItemDepartmentModifiers
    {
        public string? ItemDepartmentModifierID { get; set; }
        public string? ItemID { get; set; }
        public int DepartmentID { get; set; }
        public bool isEnable { get; set; }
    }

    /// <summary>One entry of Item.ForcedModifier / ForceModifierTemplates.ForcedModifier (client's ForcedModifier).</summary>
    public sealed class ForcedModifier
    {
        public string? SubItemID { get; set; }
        public string? LevelID { get; set; }
        public string? LevelDescription { get; set; }
        public int LevelMinQty { get; set; }
        public int LevelMaxQty { get; set; }
        public int MinQty { get; set; }
        public int MaxQty { get; set; }
        public string? AllowSkip { get; set; }
        public bool JumpWhenMax { get; set; }
    }

    /// <summary>Model.ForceModifierTemplates (Description is sent as well).</summary>
    public sealed class ForceModifierTemplates
    {
        public string ForceModifierTemplateID { get; set; } = string.Empty;
        public string? TemplateName { get; set; }
        public string? Description { get; set; }
        public string? ForcedModifier { get; set; }
    }

    /// <summary>Model.Area.</summary>
    public sealed class Area
    {
        public string AreaID { get; set; } = string.Empty;
        public string? AreaCode { get; set; }
        public string? AreaName { get; set; }
        public decimal AreaFee { get; set; }
        public string? StoreID { get; set; }
        public string? Description { get; set; }
        public bool Status { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public string? LayoutPrefix { get; set; }
        public int AreaOrder { get; set; }
    }

    /// <summary>
    /// Model.Table, plus the live Status (0 vacant, 2 printed guest check, 3 waiting for
    /// server) and Description ("CustomerID;NumberOfGuest") that Table/setTableStatus sets.
    /// </summary>
    public sealed class Table
    {
        public string TableID { get; set; } = string.Empty;
        public string? TableName { get; set; }
        public string? TableNameNoPrefix { get; set; }
        public string? AreaID { get; set; }
        public int PositionX { get; set; }
        public int PositionY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string? Picture { get; set; }
        public int Status { get; set; }
        public string? Description { get; set; }
        /// <summary>Live fields of the table replies (Models.TableModel), set by PosStore.LiveTable.</summary>
        public string? CustomerID { get; set; }
        public string? NumberOfGuest { get; set; }
        public string? EmployeeFirstName { get; set; }
        public string? DurationTime { get; set; }
        public decimal TotalAmount { get; set; }
        public string? SaleReceiptID { get; set; }

        public Table Copy()
        {
            return (Table)MemberwiseClone();
        }
    }

    /// <summary>Model.TaxCode.</summary>
    public sealed class TaxCode
    {
        public string TaxCodeID { get; set; } = string.Empty;
        public string? TaxCodeName { get; set; }
        public string? Description { get; set; }
        public bool DefaultTaxCode { get; set; }
    }

    /// <summary>Model.TaxCodeDetail.</summary>
    public sealed class TaxCodeDetail
    {
        public int TaxDetailID { get; set; }
        public string? TaxCodeID { get; set; }
        public string? TaxAuthorityID { get; set; }
    }

    /// <summary>Model.TaxAuthority.</summary>
    public sealed class TaxAuthority
    {
        public string TaxAuthorityID { get; set; } = string.Empty;
        public string? TaxAuthorityName { get; set; }
        public int CalculatedMethod { get; set; }
        public decimal SingleTaxRatePercentage { get; set; }
        public decimal UpToThreshold { get; set; }
        public decimal ChargeForThreshold { get; set; }
        public decimal AboveThatCharge { get; set; }
    }

    /// <summary>Model.Configuration.</summary>
    public sealed class Configuration
    {
        public string ConfigurationID { get; set; } = string.Empty;
        public string? ConfigurationName { get; set; }
        public string? ConfigurationValue { get; set; }
        public string? WorkstationID { get; set; }
        public int ConfigurationLevel { get; set; }
        public bool Enable { get; set; }
    }

    /// <summary>SaleTypesModel as sent (ImageIcon/ErrorImageIcon are set by the client).</summary>
    public sealed class SaleTypesModel
    {
        public string SaleTypeID { get; set; } = string.Empty;
        public string? Name { get; set; }
        public bool Visible { get; set; }
        public string? TicketNote { get; set; }
        public int SaleReceiptType { get; set; }
    }

    /// <summary>Model.TerminalDetails (DateCreated/LastDateModify must never be null).</summary>
    public sealed class TerminalDetails
    {
        public string TerminalDetailID { get; set; } = string.Empty;
        public string? MerchantID { get; set; }
        public string? TerminalIPAddress { get; set; }
        public string? SerialNumber { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime LastDateModify { get; set; }
        public bool IsUseTipInline { get; set; }
        public string? Company { get; set; }
        public string? WorkstationName { get; set; }
        public string? WorkstationID { get; set; }

        public TerminalDetails Copy()
        {
            return (TerminalDetails)MemberwiseClone();
        }
    }

    /// <summary>DatasetModels.PrinterModel: a printer the workstations can print to (Security/loadPrinterList).</summary>
    public sealed class PrinterModel
    {
        public string printerName { get; set; } = string.Empty;
    }

    /// <summary>Model.TimeCategoryAndDetail: an enabled row hides DepartmentID during its window.</summary>
    public sealed class TimeCategoryAndDetail
    {
        public string KeyID { get; set; } = string.Empty;
        public string? TimeCategoryID { get; set; }
        public string? TimeCategoryName { get; set; }
        public bool? M2 { get; set; }
        public bool? T3 { get; set; }
        public bool? W4 { get; set; }
        public bool? T5 { get; set; }
        public bool? F6 { get; set; }
        public bool? S7 { get; set; }
        public bool? S8 { get; set; }
        public int? FromHour { get; set; }
        public int? FromMinute { get; set; }
        public int? ToHour { get; set; }
        public int? ToMinute { get; set; }
        public int? Enable { get; set; }
        public string? TimeCategoryDetailID { get; set; }
        public int? DepartmentID { get; set; }
    }

    /// <summary>Model.AutoSendMesssage: version counter of one master-data table.</summary>
    public sealed class AutoSendMesssage
    {
        public string TableName { get; set; } = string.Empty;
        public long Version { get; set; }
    }

    /// <summary>
    /// A card the simulated card terminal reads (seed "Cards"; the terminal reads the first one).
    /// A sale is approved up to its AvailableAmount (a partial approval above it), which each
    /// approval lowers and a void gives back.
    /// </summary>
    public sealed class CardSeed
    {
        public string CardNumber { get; set; } = string.Empty;
        public string? CardType { get; set; }
        public string? CustomerName { get; set; }
        public decimal AvailableAmount { get; set; }
    }

    /// <summary>An approval the simulated terminal holds in its open batch until BATCHCLOSE.</summary>
    public sealed class TerminalApproval
    {
        public string TerminalDetailID { get; set; } = string.Empty;
        public string RefNo { get; set; } = string.Empty;
        public string? InvNum { get; set; }
        public string OrderID { get; set; } = string.Empty;
        public string BankTransactionID { get; set; } = string.Empty;
        public string AuthCode { get; set; } = string.Empty;
        public CardSeed Card { get; set; } = new CardSeed();
        public decimal Amount { get; set; }
        public decimal Gratuity { get; set; }
        /// <summary>What the sale approved (amount and the tip sent with it).</summary>
        public decimal AuthorizeAmount { get; set; }
        public bool Voided { get; set; }
        /// <summary>The terminal's batch number once BATCHCLOSE closed it; null while open.</summary>
        public string? BatchNum { get; set; }
    }

    /// <summary>An e-mail the mail server sent.</summary>
    public sealed class Mail
    {
        public string To { get; set; } = string.Empty;
        public string Subject { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
    }
}
