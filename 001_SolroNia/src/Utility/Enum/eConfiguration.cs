/*
 * Configuration keys as dotted strings, where the part before the dot names a settings group
 * (CreditCardConfigValue, SystemConfigValue or HideFeatureValue) and the part after names the
 * setting. Despite the namespace, this is a class of static readonly strings, not an enum, so the
 * keys can't be used as switch case labels. Every sale channel numbered in constMain has one hide
 * key under HideFeatureValue and one note key under SystemConfigValue. The five delivery partner
 * regions add customer-info and note-time keys.
 */
namespace SolroNia.Utility.Enum
{
    public class eConfiguration
    {
        /// <summary>
        /// Tip keys cover the suggested tips list, whether a fixed amount is used instead, that
        /// amount, and how suggestions are calculated; all of them sit in the credit card group.
        /// </summary>
        public static readonly string CCSuggestedTips = "CreditCardConfigValue.CCSuggestedTips";
        public static readonly string IsUseSuggestedTipsAmount = "CreditCardConfigValue.IsUseSuggestedTipsAmount";
        public static readonly string SuggestedTipsAmountValue = "CreditCardConfigValue.SuggestedTipsAmountValue";
        public static readonly string CCSuggestedTipsAmount = "CreditCardConfigValue.CCSuggestedTipsAmount";
        public static readonly string TipSuggestionCalculate = "CreditCardConfigValue.TipSuggestionCalculate";
        /// <summary>
        /// HideNoTipButton sits in the system group even though it concerns tips, so its key starts
        /// with SystemConfigValue.
        /// </summary>
        public static readonly string HideNoTipButton = "SystemConfigValue.HideNoTipButton";
        /// <summary>
        /// Display names for the service charge and the gratuity, kept apart from their amounts.
        /// </summary>
        public static readonly string ServiceChargeName = "SystemConfigValue.ServiceChargeName";
        public static readonly string GratuityName = "SystemConfigValue.GratuityName";
        /// <summary>
        /// Party settings: the party service charge value, whether the guest count is asked for,
        /// and the smallest party it applies to.
        /// </summary>
        public static readonly string PartyServiceChargeValue = "SystemConfigValue.PartyServiceChargeValue";
        public static readonly string GetNumberOfGuests = "SystemConfigValue.GetNumberOfGuests";
        public static readonly string MinimumPartySize = "SystemConfigValue.MinimumPartySize";
        /// <summary>
        /// The SVC fee and the merchant fee each have a value key and a separate label key.
        /// </summary>
        public static readonly string SVCFee = "CreditCardConfigValue.SVCFee";
        public static readonly string SVCFeeLabel = "CreditCardConfigValue.SVCFeeLabel";
        public static readonly string MerchantFee = "CreditCardConfigValue.MerchantFee";
        public static readonly string MerchantFeeLabel = "CreditCardConfigValue.MerchantFeeLabel";
        public static readonly string UsingTipInLine = "CreditCardConfigValue.UsingTipInLine";
        public static readonly string IsShowSVCFeeAndMerChantFeeInReport = "CreditCardConfigValue.IsShowSVCFeeAndMerChantFeeInReport";
        /// <summary>
        /// Credit card group switches: duplicate transaction checks and whether the fees appear in
        /// reports.
        /// </summary>
        public static readonly string CheckDuplicateTransactions = "CreditCardConfigValue.CheckDuplicateTransactions";
        /// <summary>
        /// Keys related to the service charge and fees: the tax code applied to the service charge,
        /// and whether extra fees are calculated before discounts.
        /// </summary>
        public static readonly string TaxCodeIDForServiceCharge = "SystemConfigValue.TaxCodeIDForServiceCharge";
        public static readonly string DepositAmountLabel = "CreditCardConfigValue.DepositAmountLabel";
        public static readonly string CalculateExtraFeeBeforeDiscount = "SystemConfigValue.CalculateExtraFeeBeforeDiscount";
        public static readonly string CashDiscount = "CreditCardConfigValue.CashDiscount";
        /// <summary>
        /// The field adds a Check prefix that the key text does not have; the key text ends in
        /// BraroLioSOrderVersion.
        /// </summary>
        public static readonly string CheckBraroLioSOrderVersion = "SystemConfigValue.BraroLioSOrderVersion";
        /// <summary>
        /// Automatic gratuity has a name key and a percent key, separate from the GratuityName
        /// above.
        /// </summary>
        public static readonly string AutoGratuityName = "SystemConfigValue.AutoGratuityName";
        public static readonly string AutoGratuityPercent = "SystemConfigValue.AutoGratuityPercent";

        /// <summary>
        /// Quick service has a hide key and a note key, but unlike the delivery partners it has no
        /// customer-info or time keys.
        /// </summary>
        public static readonly string HideFeatureValue_QuickService = "HideFeatureValue.QuickService";
        public static readonly string InsertNoteForQuickService = "SystemConfigValue.InsertNodeForQuickService";

        /// <summary>
        /// The full-service hide key uses the suffix DineIn, matching the DINein channel value in
        /// constMain.
        /// </summary>
        public static readonly string HideFeatureValue_FullService = "HideFeatureValue.DineIn";
        public static readonly string InsertNoteForFullService = "SystemConfigValue.InsertNoteForFullService";

        #region DoorDash
        /// <summary>
        /// Each delivery partner region repeats the same six keys: customer info collected at pay,
        /// at submit and at ticket start, a note insert, a note time, and a hide flag. Only the
        /// channel suffix changes.
        /// </summary>
        public static readonly string CollectCustomerInfoPayForDoorDash = "SystemConfigValue.CollectCustomerInfoPayForDoorDash";
        public static readonly string InsertNoteForDoorDash = "SystemConfigValue.InsertNoteForDoorDash";
        public static readonly string HideFeatureValue_DoorDash = "HideFeatureValue.DoorDash";
        public static readonly string TimeInsertNoteForDoorDash = "SystemConfigValue.TimeInsertNoteForDoorDash";
        public static readonly string CollectCustomerInfoSubmitForDoorDash = "SystemConfigValue.CollectCustomerInfoSubmitForDoorDash";
        public static readonly string CollectCustomerInfoStartTicketForDoorDash = "SystemConfigValue.CollectCustomerInfoStartTicketForDoorDash";
        #endregion

        #region UberEat
        /// <summary>
        /// The same six keys as DoorDash with the suffix UberEat, while the enum member in
        /// eSaleReceiptType is UberEats.
        /// </summary>
        public static readonly string CollectCustomerInfoPayForUberEat = "SystemConfigValue.CollectCustomerInfoPayForUberEat";
        public static readonly string InsertNoteForUberEat = "SystemConfigValue.InsertNoteForUberEat";
        public static readonly string TimeInsertNoteForUberEat = "SystemConfigValue.TimeInsertNoteForUberEat";
        public static readonly string CollectCustomerInfoStartTicketForUberEat = "SystemConfigValue.CollectCustomerInfoStartTicketForUberEat";
        public static readonly string HideFeatureValue_UberEat = "HideFeatureValue.UberEat";
        public static readonly string CollectCustomerInfoSubmitForUberEat = "SystemConfigValue.CollectCustomerInfoSubmitForUberEat";
        #endregion

        #region Postmates
        /// <summary>
        /// The same six keys, with the suffix Postmates.
        /// </summary>
        public static readonly string CollectCustomerInfoPayForPostmates = "SystemConfigValue.CollectCustomerInfoPayForPostmates";
        public static readonly string InsertNoteForPostmates = "SystemConfigValue.InsertNoteForPostmates";
        public static readonly string TimeInsertNoteForPostmates = "SystemConfigValue.TimeInsertNoteForPostmates";
        public static readonly string CollectCustomerInfoStartTicketForPostmates = "SystemConfigValue.CollectCustomerInfoStartTicketForPostmates";
        public static readonly string HideFeatureValue_Postmates = "HideFeatureValue.Postmates";
        public static readonly string CollectCustomerInfoSubmitForPostmates = "SystemConfigValue.CollectCustomerInfoSubmitForPostmates";
        #endregion

        #region Delivery
        /// <summary>
        /// The same six keys, with the suffix Delivery.
        /// </summary>
        public static readonly string CollectCustomerInfoPayForDelivery = "SystemConfigValue.CollectCustomerInfoPayForDelivery";
        public static readonly string InsertNoteForDelivery = "SystemConfigValue.InsertNoteForDelivery";
        public static readonly string TimeInsertNoteForDelivery = "SystemConfigValue.TimeInsertNoteForDelivery";
        public static readonly string CollectCustomerInfoStartTicketForDelivery = "SystemConfigValue.CollectCustomerInfoStartTicketForDelivery";
        public static readonly string HideFeatureValue_Delivery = "HideFeatureValue.Delivery";
        public static readonly string CollectCustomerInfoSubmitForDelivery = "SystemConfigValue.CollectCustomerInfoSubmitForDelivery";
        #endregion

        #region GrubHub
        /// <summary>
        /// The same six keys, with the suffix GrubHub.
        /// </summary>
        public static readonly string CollectCustomerInfoPayForGrubHub = "SystemConfigValue.CollectCustomerInfoPayForGrubHub";
        public static readonly string InsertNoteForGrubHub = "SystemConfigValue.InsertNoteForGrubHub";
        public static readonly string TimeInsertNoteForGrubHub = "SystemConfigValue.TimeInsertNoteForGrubHub";
        public static readonly string CollectCustomerInfoStartTicketForGrubHub = "SystemConfigValue.CollectCustomerInfoStartTicketForGrubHub";
        public static readonly string HideFeatureValue_GrubHub = "HideFeatureValue.GrubHub";
        public static readonly string CollectCustomerInfoSubmitForGrubHub = "SystemConfigValue.CollectCustomerInfoSubmitForGrubHub";

        #endregion

        #region Bento
        /// <summary>
        /// Bento, Bentocart, FuanTuan, Tock, Tuango and Walkin each carry only a note key and a
        /// hide key.
        /// </summary>
        public static readonly string InsertNoteForBento = "SystemConfigValue.InsertNoteForBento";
        public static readonly string HideFeatureValue_Bento = "HideFeatureValue.Bento";
        #endregion

        #region Bentocart
        /// <summary>
        /// Bentocart keys are kept apart from the Bento keys above, just as the two channel values
        /// are.
        /// </summary>
        public static readonly string InsertNoteForBentocart = "SystemConfigValue.InsertNoteForBentocart";
        public static readonly string HideFeatureValue_Bentocart = "HideFeatureValue.Bentocart";
        #endregion

        #region FuanTuan
        public static readonly string InsertNoteForFuanTuan = "SystemConfigValue.InsertNoteForFuanTuan";
        public static readonly string HideFeatureValue_FuanTuan = "HideFeatureValue.FuanTuan";
        #endregion

        #region Tock
        public static readonly string InsertNoteForTock = "SystemConfigValue.InsertNoteForTock";
        public static readonly string HideFeatureValue_Tock = "HideFeatureValue.Tock";
        #endregion

        #region Tuango
        public static readonly string InsertNoteForTuango = "SystemConfigValue.InsertNoteForTuango";
        public static readonly string HideFeatureValue_Tuango = "HideFeatureValue.Tuango";
        #endregion

        #region Walkin
        /// <summary>
        /// Walkin closes the set of thirteen channels that each have both a note key and a hide
        /// key.
        /// </summary>
        public static readonly string InsertNoteForWalkin = "SystemConfigValue.InsertNoteForWalkin";
        public static readonly string HideFeatureValue_Walkin = "HideFeatureValue.Walkin";
        #endregion
    }
}
