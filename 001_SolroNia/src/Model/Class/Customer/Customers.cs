/*
 * Holds one customer record as settable properties: identity and contact details, tax and discount
 * settings, credit, loyalty and balance figures, stored card and bank account fields, and check-in
 * state. Nullable types let an unset value stay null. GlobalPriceLevelID, CreatedDate and
 * AvailableCredit are not nullable, so they always hold a value. The one method returns a
 * member-by-member copy that a caller can edit without changing the source object.
 */
namespace SolroNia.Model.Class.Customer
{
    using SolroNia.Model.Class.Customer;
    using System;

    public class Customers
    {
        public string CustomerID { get; set; }
        public int? CustomerTypeID { get; set; }
        public string TitleID { get; set; }
        /// <summary>
        /// Not nullable, unlike CustomerTypeID, so an unset price level reads as 0 and cannot be
        /// told apart from a real level 0.
        /// </summary>
        public int GlobalPriceLevelID { get; set; }
        public string StoreID { get; set; }
        public int? EmployeeID { get; set; }
        public string Description { get; set; }
        public string CustomerFirstName { get; set; }
        public string CustomerMiddleName { get; set; }
        public string CustomerLastName { get; set; }
        public string CustomerPhone1 { get; set; }
        public string CustomerPhone2 { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerFax { get; set; }
        public bool? Taxable { get; set; }
        public string CustomerTaxNumber { get; set; }
        /// <summary>
        /// Discount and the credit and balance figures below are double, while the batch and
        /// payment types use decimal, so moving a value between them needs an explicit cast.
        /// </summary>
        public double? Discount { get; set; }
        public DateTime? BirthDate { get; set; }

        public bool? AccountDisable { get; set; }
        public string AccountDisableReason { get; set; }
        public double? CreditLimit { get; set; }
        public double? DebitedAmount { get; set; }
        public double? TotalSalesAmount { get; set; }
        public int? AccumulatedPoint { get; set; }
        public bool? Enable { get; set; }
        public DateTime? DateLastVisit { get; set; }
        public int? TotalVisits { get; set; }
        public string CustomerPIN { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// Not nullable and reads as 0 when unset. Nothing in this class derives it from
        /// CreditLimit or DebitedAmount.
        /// </summary>
        public double AvailableCredit { get; set; }
        
        public bool? CreditEnable { get; set; }
        public string PaymentTermID { get; set; }
        public string ZoneID { get; set; }
        public int? CarrierIDPhone1 { get; set; }
        public int? CarrierIDPhone2 { get; set; }
        public string CarrierEmail1 { get; set; }
        public string CarrierEmail2 { get; set; }
        
        public int? Gender { get; set; }
        public string Company { get; set; }
        public string DriverLicense { get; set; }
        public string CCType { get; set; }
        public string CCNumber { get; set; }
        public string CCCode { get; set; }
        public DateTime? CCExpiration { get; set; }
        public double? AccountBalance { get; set; }

        public string CheckingAcctNumber { get; set; }

        public string CheckingAcctBankName { get; set; }

        public string LoyaltyID { get; set; }

        public string ResellerID { get; set; }

        public string LicenseID { get; set; }

        public string SpecialID { get; set; }

        public string GovermentID { get; set; }

        public string CheckingAcctRouting { get; set; }

        public int? CustomerOrder { get; set; }

        public string CVV { get; set; }

        public string SWIFT { get; set; }

        public string CCAcctBankName { get; set; }

        public double? LoyaltyBalance { get; set; }

        public string AuthorizePurchaseLastName { get; set; }

        public string AuthorizePurchaseMiddleName { get; set; }

        public string AuthorizePurchaseFirstName { get; set; }

        public double? RewardPoint { get; set; }

        public string Note { get; set; }

        public string CustomerCardNumber1 { get; set; }

        public string CustomerCardNumber2 { get; set; }

        public string CustomerCardNumber3 { get; set; }

        public bool? IsCheckedIn { get; set; }

        public DateTime? CheckedInTime { get; set; }

        /// <summary>
        /// MemberwiseClone copies every property's backing field. Every member is either a string
        /// or a value type, including the nullable ones. Setting a property on the copy therefore
        /// leaves the original unchanged.
        /// </summary>
        public Customers ShallowCopy() 
        {
            return (Customers)this.MemberwiseClone();
        }
    }
}
