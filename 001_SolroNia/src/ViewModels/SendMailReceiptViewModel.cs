/*
 * Backs a screen that emails an HTML receipt for a finished payment and can save the typed email
 * against the customer record. InitializeAsync takes a RootPayment and starts
 * GetEmailFromCardNumber on a background task, which prefills Email and Phone from the customer
 * service and clears IsBusy when done. SendMail validates the form, then on a background task
 * calls InsertOrUpdateCustomer and SendMailReceipt; SendMailReceipt gets its HTML from
 * GetBodySaleReceipt. IsBusy is set in the constructor and again at the start of a send, and is
 * cleared on the main thread when the lookup or the send ends.
 */
using SolroNia.Contracts.General;
using SolroNia.Model.RootObject;
using SolroNia.ObjectStatic;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using BrarolioUtility = SolroNia.Utility;

namespace SolroNia.ViewModels
{
    public class SendMailReceiptViewModel : ViewModelBase
    {
        /// <summary>
        /// Payment passed to InitializeAsync; every later method reads the receipt, its detail
        /// lines and the card transaction from it, so it has to be set before a send.
        /// </summary>
        RootPayment rootCurrent;
        /// <summary>
        /// Customer matched during the lookup, or null when none was found; whether it is null
        /// decides if InsertOrUpdateCustomer updates or inserts, and SendMail compares its stored
        /// email with the typed one.
        /// </summary>
        Model.Class.Customer.Customers customerCurrent;
        private string _TicketNumber = string.Empty;
        public string TicketNumber { get { return _TicketNumber; } set { _TicketNumber = value; OnPropertyChanged(nameof(TicketNumber)); } }

        private string _Email = string.Empty;
        public string Email { get { return _Email; } set { _Email = value; OnPropertyChanged(nameof(Email)); } }

        /// <summary>
        /// Starts as the "empty" message; IsValidInfo swaps it between the empty and the invalid
        /// text each time the email fails validation.
        /// </summary>
        private string _EmailErrorText = "Enter your email address";
        private bool _HasErrorEmail;
        public string EmailErrorText { get { return _EmailErrorText; } set { _EmailErrorText = value; OnPropertyChanged(nameof(EmailErrorText)); } }
        public bool HasErrorEmail { get { return _HasErrorEmail; } set { _HasErrorEmail = value; OnPropertyChanged(nameof(HasErrorEmail)); } }

        private string _Phone = string.Empty;
        public string Phone
        {
            get
            {
                return _Phone;
            }
            set
            {
                // Input goes through RegexUtilities.PhoneNumber before it is stored, so the getter
                // returns that function's output rather than the raw text, and assigning from the
                // lookup is formatted the same way.
                _Phone = Utility.RegexUtilities.PhoneNumber(value);
                OnPropertyChanged(nameof(Phone));
            }
        }

        private bool _HasErrorPhone;
        public bool HasErrorPhone { get { return _HasErrorPhone; } set { _HasErrorPhone = value; OnPropertyChanged(nameof(HasErrorPhone)); } }

        private bool _IsVisibleSuccess;
        public bool IsVisibleSuccess { get { return _IsVisibleSuccess; } set { _IsVisibleSuccess = value; OnPropertyChanged(nameof(IsVisibleSuccess)); } }

        public ICommand BackCommand => new Command(BackAsync);
        public ICommand SendMailCommand => new Command(SendMail);
        public SendMailReceiptViewModel(INavigationService navigationService, IDialogService dialogService)
           : base(navigationService, dialogService)
        {
            // Busy from construction, so the form stays blocked until InitializeAsync either
            // starts the lookup, which clears it when done, or clears it directly.
            IsBusy = true;
        }

        /// <summary>
        /// The lookup is started but not awaited, so this returns before Email and Phone are
        /// filled; the base task is what callers wait on.
        /// </summary>
        public override Task InitializeAsync(object data)
        {
            rootCurrent = data as RootPayment;
            if (rootCurrent != null)
            {
                // Runs the service call off the UI thread; GetEmailFromCardNumber marshals its
                // IsBusy reset back to the main thread on success.
                Task.Run(
                    () =>
                    {
                        GetEmailFromCardNumber();
                    });
            }
            else
            {
                // Data that is not a RootPayment leaves nothing to look up, so the busy state is
                // dropped at once and the fields stay empty.
                IsBusy = false;
            }
            return base.InitializeAsync(data);
        }

        /// <summary>
        /// Sets both error flags and the email message for the view and returns true only when both
        /// pass; an exception is logged and counts as invalid.
        /// </summary>
        bool IsValidInfo()
        {
            try
            {
                // Email is required: empty or failing CheckEmail is an error.
                HasErrorEmail = string.IsNullOrEmpty(Email) || !Utility.RegexUtilities.CheckEmail(Email);
                // Phone is optional: an empty phone is never an error, and a non-empty one must
                // pass IsValidPhoneNumber.
                HasErrorPhone = !string.IsNullOrEmpty(Phone) && !Utility.RegexUtilities.IsValidPhoneNumber(Phone);
                if (HasErrorEmail)
                {
                    if (string.IsNullOrEmpty(Email))
                    {
                        EmailErrorText = "Enter your email address";
                    }
                    else
                    {
                        EmailErrorText = "Invalid email";
                    }
                }
                return !HasErrorEmail && !HasErrorPhone;
            }
            catch (Exception ex)
            {
                BrarolioUtility.Logs.MireTraOderLogger.Error($"IsValidSignUp On SignInViewModel", ex);
                return false;
            }
        }

        /// <summary>
        /// Asks the customer service for customers tied to the receipt's customer ID, card number
        /// and cardholder name, and fills Email and Phone from the best match; any failure leaves
        /// the fields as they were and clears IsBusy.
        /// </summary>
        public void GetEmailFromCardNumber()
        {
            try
            {
                // The service answers with a JSON array of customers as a string; an empty answer
                // skips straight to clearing IsBusy.
                string accts = CustomerService.GetCustomerByCardNumber(rootCurrent.saleReceipts.CustomerID, rootCurrent.TransactionDetail.CardNumber, rootCurrent.TransactionDetail.CustomerName);
                if (!string.IsNullOrEmpty(accts))
                {
                    List<Model.Class.Customer.Customers> customers = JsonConvert.DeserializeObject<List<Model.Class.Customer.Customers>>(accts);
                    if (customers != null && customers.Count > 0)
                    {
                        // Keeps one entry per CustomerID, the first seen, as a shallow copy; for
                        // example three rows with IDs A, A, B become two customers, A and B.
                        customers = customers.Distinct().GroupBy(x => new { x.CustomerID }).Select(o => o.First().ShallowCopy()).ToList();
                        // With a customer on the receipt, that customer is preferred; without one,
                        // the first returned customer is used.
                        if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.CustomerID))
                        {
                            // IDs are compared case-insensitively; customerCurrent stays null when
                            // no returned customer has the receipt's ID.
                            customerCurrent = customers.Find(o => o.CustomerID.ToLower() == rootCurrent.saleReceipts.CustomerID.ToLower());
                            if (customerCurrent != null)
                            {
                                Email = customerCurrent.CustomerEmail;
                                Phone = customerCurrent.CustomerPhone1;
                            }
                            // When the receipt's own customer has no email, or was not found, the
                            // first other customer with an email supplies Email and Phone, but
                            // customerCurrent is left as it was, so a later save still targets the
                            // receipt's customer or inserts a new one.
                            if (string.IsNullOrEmpty(Email))
                            {
                                Model.Class.Customer.Customers customerCard = customers.Find(o => o.CustomerID.ToLower() != rootCurrent.saleReceipts.CustomerID.ToLower() && !string.IsNullOrEmpty(o.CustomerEmail));
                                if (customerCard != null)
                                {
                                    Email = customerCard.CustomerEmail;
                                    Phone = customerCard.CustomerPhone1;
                                }
                            }
                        }
                        else
                        {
                            // No customer on the receipt, so the first entry after de-duplication
                            // becomes the current customer, even if its email is empty.
                            customerCurrent = customers[0];
                            if (customerCurrent != null)
                            {
                                Email = customerCurrent.CustomerEmail;
                                Phone = customerCurrent.CustomerPhone1;
                            }
                        }
                    }
                }
                // IsBusy is bound to the view, so it is reset on the main thread rather than on
                // this background task.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                });
            }
            catch (Exception ex)
            {
                // The error path clears IsBusy directly on the calling thread.
                IsBusy = false;
                BrarolioUtility.Logs.MireTraOderLogger.Error($"GetEmailFromCardNumber On SendMailReceiptViewModel", ex);
            }
        }


        async void BackAsync(object obj)
        {
            // Guard against a second tap opening a second navigation.
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            await _navigationService.PopAsync();
        }

        /// <summary>
        /// Command handler for the send button: rejects repeat taps and concurrent sends,
        /// validates, then saves the customer and sends the mail on a background task.
        /// </summary>
        void SendMail(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            // IsBusy doubles as a lock here; it is set just below and cleared only when the task
            // ends or validation fails.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            if (!IsValidInfo())
            {
                // Validation failed, so the lock is released and the view shows the error flags
                // set by IsValidInfo.
                IsBusy = false;
                return;
            }
            // The task is not awaited; the command returns at once and the task clears IsBusy when
            // it finishes.
            Task.Run(
                async () =>
                 {
                     if (customerCurrent != null && customerCurrent.CustomerEmail != Email)
                     {
                         // Receipt without a customer, or whose customer is the current one: the
                         // change overwrites that customer's email, so the user confirms first;
                         // answering No skips the save but the mail is still sent.
                         if (string.IsNullOrEmpty(rootCurrent.saleReceipts.CustomerID) || rootCurrent.saleReceipts.CustomerID.ToLower() == customerCurrent.CustomerID.ToLower())
                         {
                             if (await _dialogService.ShowConfirmAsync("Do you want to update email?", "Warning", "Yes", "No", BrarolioUtility.Enum.eMessage.Warning))
                             {
                                 InsertOrUpdateCustomer();
                             }
                         }
                         else
                         {
                             // Receipt customer differs from the current one: the save goes ahead
                             // without asking.
                             InsertOrUpdateCustomer();
                         }
                     }
                     else
                     {
                         // Covers both an unchanged email and no known customer; with no customer,
                         // InsertOrUpdateCustomer inserts a new customer and card.
                         InsertOrUpdateCustomer();
                     }
                     // Set before SendMailReceipt, whose subject line reads TicketNumber.
                     TicketNumber = rootCurrent.saleReceipts.SaleReceiptNumber;
                     // True only when the mail service's reply parses as the boolean true; success
                     // shows the confirmation view, anything else an error dialog.
                     if (SendMailReceipt())
                     {
                         IsVisibleSuccess = true;
                     }
                     else
                     {
                         _dialogService.ShowDialog("Send email failed", "Error", "OK", BrarolioUtility.Enum.eMessage.Error);
                     }
                     // Releases the send lock on the main thread after the mail attempt, whatever
                     // its outcome.
                     Device.BeginInvokeOnMainThread(() =>
                     {
                         IsBusy = false;
                     });
                 });
        }

        /// <summary>
        /// Builds the subject and HTML body, posts them with Email as JSON to the receipt mail
        /// service and returns its answer as a bool; exceptions are logged and return false.
        /// </summary>
        public bool SendMailReceipt()
        {
            try
            {
                StringBuilder body = new StringBuilder();

                // For example receipt 1052 at a store named Main gives "Receipt #1052 - Main";
                // with no current store the part after the dash is empty.
                string subject = "Receipt" + $" #{TicketNumber} - {AppSettings.StoreCurrent?.StoreName}";
                // Only the case where both parts are missing is rejected here; GetBodySaleReceipt
                // reads both, and its own exceptions yield an empty body.
                if (rootCurrent.saleReceipts == null && rootCurrent.TransactionDetail == null)
                {
                    return false;
                }
                body = GetBodySaleReceipt();
                var objectSendmail = new { Email, Subject = subject, Body = body.ToString() };
                bool result = false;
                // The service returns text; anything TryParse cannot read, including null, leaves
                // result false.
                bool.TryParse(ReceiptService.SendMailSaleReceipt(JsonConvert.SerializeObject(objectSendmail)), out result);
                return result;
            }
            catch (Exception ex)
            {
                BrarolioUtility.Logs.MireTraOderLogger.Error($"Send Mail On SendMailReceiptViewModel", ex);
                return false;
            }
        }

        /// <summary>
        /// Saves the typed email with the card from the transaction: an update when a customer was
        /// matched, otherwise an insert of a new customer and card; errors are only logged, so
        /// SendMail carries on and sends the mail either way.
        /// </summary>
        public void InsertOrUpdateCustomer()
        {
            try
            {
                object objCustomer;
                if (customerCurrent != null)
                {
                    // Update payload: the receipt's customer ID wins when present, otherwise the
                    // matched customer's, and the email is sent as typed, without lowercasing.
                    objCustomer = new
                    {
                        CustomerID = string.IsNullOrEmpty(rootCurrent.saleReceipts.CustomerID) ? customerCurrent.CustomerID : rootCurrent.saleReceipts.CustomerID,
                        CustomerPhone1 = string.Empty,
                        CustomerEmail = Email,
                        CardID = string.Empty,
                        CVV = rootCurrent.TransactionDetail.CVVResult,
                        CardType = rootCurrent.TransactionDetail.CardType,
                        CardNumber = rootCurrent.TransactionDetail.CardNumber,
                        ZipCode = string.Empty,
                        ExpirationDate = rootCurrent.TransactionDetail.ExpDate,
                        AcceptEmail = 1,
                        CardHolderName = rootCurrent.TransactionDetail.CustomerName,
                    };
                }
                else
                {
                    // The insert payload carries an all-zero GUID string as its customer ID.
                    Guid customerID = Guid.Empty;
                    // Insert payload: the cardholder name is split into first, middle and last
                    // with GetName, and the email is lowercased.
                    objCustomer = new
                    {
                        CustomerID = customerID.ToString(),
                        StoreID = AppSettings.StoreCurrent?.StoreID,
                        CustomerFirstName = GetName(rootCurrent.TransactionDetail.CustomerName, 0),
                        CustomerMiddleName = GetName(rootCurrent.TransactionDetail.CustomerName, 1),
                        CustomerLastName = GetName(rootCurrent.TransactionDetail.CustomerName, 2),
                        CustomerPhone1 = string.Empty,
                        CustomerEmail = Email?.ToLower(),
                        CardID = string.Empty,
                        CVV = rootCurrent.TransactionDetail.CVVResult,
                        CardType = rootCurrent.TransactionDetail.CardType,
                        CardNumber = rootCurrent.TransactionDetail.CardNumber,
                        ZipCode = string.Empty,
                        ExpirationDate = rootCurrent.TransactionDetail.ExpDate,
                        AcceptEmail = 1,
                        CardHolderName = rootCurrent.TransactionDetail.CustomerName,
                    };
                }
                string objCustomerString = JsonConvert.SerializeObject(objCustomer);
                // Which service call is made depends only on whether the lookup matched a
                // customer.
                string result = customerCurrent == null ? CustomerService.InsertCustomerAndCard(objCustomerString) : CustomerService.UpdateCustomer(objCustomerString);
                // Only an update's reply is inspected; an insert's reply is ignored.
                if (customerCurrent != null && !string.IsNullOrEmpty(result))
                {
                    List<Model.Class.Customer.Customers> listResult = JsonConvert.DeserializeObject<List<Model.Class.Customer.Customers>>(result);
                    // The update returns a customer list; a first entry whose ID differs from the
                    // customer being updated is reported as the email already belonging to another
                    // customer.
                    if (listResult != null && listResult.Count > 0 && customerCurrent.CustomerID != listResult[0].CustomerID)
                    {
                        _dialogService.ShowDialog("Customer email: " + Email + " is duplicated.", "Error", "Close", Utility.Enum.eMessage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                BrarolioUtility.Logs.MireTraOderLogger.Error($"InsertOrUpdateCustomer On SendMailReceiptViewModel", ex);
            }
        }

        /// <summary>
        /// Returns the word at position 0, 1 or 2 of a cardholder name, or empty when the name is
        /// empty, too short, the index is any other value, or an exception occurs.
        /// </summary>
        string GetName(string FullName, int index)
        {
            try
            {
                string resultName = string.Empty;
                if (string.IsNullOrEmpty(FullName))
                {
                    return resultName;
                }
                // One pass replaces each pair of spaces with one, slashes are dropped and ends
                // trimmed; for example "AB  CD/ EF" becomes "AB CD EF".
                FullName = FullName.Replace("  ", " ").Replace("/", "").Trim();
                // Empty pieces left by longer runs of spaces are filtered out, so "AB CD EF" gives
                // [AB, CD, EF] and index 2 returns "EF".
                var names = FullName.Split(' ').Where(o => !string.IsNullOrEmpty(o.Trim())).ToList();
                // A two-word name fills only indexes 0 and 1, so the insert gets an empty last
                // name.
                switch (index)
                {
                    case 0:
                        {
                            if (names.Count > 0)
                            {
                                resultName = names[0].Trim();
                            }
                            break;
                        }
                    case 1:
                        {
                            if (names.Count > 1)
                            {
                                resultName = names[1].Trim();
                            }
                            break;
                        }
                    case 2:
                        {
                            if (names.Count > 2)
                            {
                                resultName = names[2].Trim();
                            }
                            break;
                        }
                }
                return resultName;
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Assembles the receipt as one HTML page: store header, receipt number, date and server,
        /// the item table, the totals table and a fixed footer.
        /// </summary>
        StringBuilder GetBodySaleReceipt()
        {
            StringBuilder body = new StringBuilder();

            try
            {
                // Looks the cashier up in the static employee list; an unknown CashierID leaves
                // the server name empty.
                string cashierName = QOrderDBStatic.ListAllEmployee.Find(o => o.EmployeeID == rootCurrent.saleReceipts.CashierID)?.EmployeeFirstName;


                DateTime dateCreated = DateTime.Now;
                // TryParse overwrites the out variable even when it fails, so an unreadable date
                // ends up as the default DateTime, not the current time.
                DateTime.TryParse(rootCurrent.saleReceipts.DateCreated, out dateCreated);
                // 12-hour clock with an AM/PM designator, month first.
                string DateCreation = dateCreated.ToString("MM-dd-yyyy hh:mm tt");

                string textHeader = string.Empty;
                // Store fields use null-conditional access, so with no current store they render
                // as empty text.
                textHeader += @"<p style=""padding: 12px 0; font-size: 30px; background-color:#000000;color:#ffffff""><strong>" + AppSettings.StoreCurrent?.StoreName + "</strong></p>";
                textHeader += $@"<p style=""font-size:24px""> {AppSettings.StoreCurrent?.StoreStreet}<br>{AppSettings.StoreCurrent?.StoreCity}, {AppSettings.StoreCurrent?.StoreState} {AppSettings.StoreCurrent?.StoreZipCode}<br>{AppSettings.StoreCurrent?.StorePhone1} </p> ";


                string Comments = string.Empty;
                // The receipt comments, number, date and server are all collected in the Comments
                // string, which is appended right after the header.
                Comments = $@"<p style=""padding: 6px 12px;font-size: 14px;"" align = ""left"" > Comments: {rootCurrent.saleReceipts.Comments} </p>";
                Comments += @"<p bgcolor=""#ffffff"" height=""1px""><hr style=""width: 95%; text-align: left; padding: 0;"" /></p>";

                Comments += @"<div style=""padding: 12px;"" align=""center"" width=""100%"">";
                Comments += @"<table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""><tbody>";
                Comments += @"<tr><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; "" align=""left"" width=""30 % "">Ticket number:</td><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; "" align=""right"" width=""70 % ""><b>" + rootCurrent.saleReceipts.SaleReceiptNumber + "</b></td></tr>";
                Comments += @"<tr><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; "" align=""left"" width=""30 % "">Date:</td><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; "" align=""right"" width=""70 % ""><b>" + DateCreation + "</b></td></tr>";
                Comments += @"<tr><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; "" align=""left"" width=""30 % "">Server name:</td><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; "" align=""right"" width=""70 % ""><b>" + cashierName + "</b></td></tr>";

                Comments += "</tbody></table>";
                Comments += "</div>";

                Comments += @"<div style=""padding: 12px;"" align=""center"" width=""100%"">";
                Comments += @"<table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""><tbody><tr><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px;"" align=""left"" bgcolor=""#F5F5F5"" width=""70%""><strong>Description</strong></td><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px;"" align=""center"" bgcolor=""#F5F5F5"" width=""10%""><strong>Qty</strong></td><td style=""padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px;"" align=""right"" bgcolor=""#F5F5F5"" width=""20%""><strong>Amount</strong></td></tr>";


                string listOrder = string.Empty;
                // Each sale detail line becomes one table row: description, quantity and extended
                // price.
                foreach (var item in rootCurrent.saleReceiptDetails)
                {
                    // Lines with an empty PriceInitial or "P" are rendered flush; every other line
                    // is indented.
                    if (string.IsNullOrEmpty(item.PriceInitial) || item.PriceInitial == "P")
                    {
                        listOrder += "<tr>" +
                         "<td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; " +
                        "font-size: 14px; line-height: 24px; \" align=\"left\" width=\"70 % \">" + item.Description + "</td>" +
                        "<td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, " +
                        "sans-serif; font-size: 14px; line-height: 24px; \" align=\"center\" width=\"10 % \">" +
                        item.Quantity.ToString("#,##0.##") + "</td>" +
                        "<td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"20 % \">" +
                        ((item.ExtendedPrice == 0 ? string.Empty : item.ExtendedPrice.ToString("C", CultureInfo.CurrentCulture))) +
                        "</td></tr>";
                    }
                    else
                    {
                        // The indent is written into the item's own Description rather than into a
                        // copy.
                        item.Description = "&emsp;" + item.Description;
                        listOrder += "<tr>" +
                        "<td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; " +
                        "font-size: 14px; line-height: 24px; \" align=\"left\" width=\"70 % \">" + item.Description + "</td>" +
                        "<td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, " +
                        "sans-serif; font-size: 14px; line-height: 24px; \" align=\"center\" width=\"10 % \">" +
                        item.Quantity.ToString("#,##0.##") + "</td>" +
                        "<td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"20 % \">" +
                        ((item.ExtendedPrice == 0 ? string.Empty : item.ExtendedPrice.ToString("C", CultureInfo.CurrentCulture))) +
                        "</td></tr>";
                    }


                }
                // Closes the item table opened in the Comments section before the totals start.
                listOrder += @"</tbody></table></div>";
                listOrder += @"<p bgcolor=""#ffffff"" height=""1px""><hr style=""width: 95%; text-align: left; padding: 0;"" /></p>";

                // Derives the subtotal by adding back the discount and removing the fees, gratuity
                // and tax from the total; for example total 50, discount 5, service fee 2, tax 3
                // and no other fees gives 50 + 5 − 2 − 3 = 50.
                var subTotal = rootCurrent.saleReceipts.TotalAmount + rootCurrent.saleReceipts.TotalDiscountAmount - rootCurrent.saleReceipts.ServiceFee - rootCurrent.saleReceipts.AreaFeeAmount - rootCurrent.saleReceipts.PartyServiceFeeAmount - rootCurrent.saleReceipts.AutoGratuityAmount - rootCurrent.saleReceipts.TaxAmount;

                string Taxes = string.Empty;
                Taxes += @"<div style=""padding: 12px;"" align=""center"" width=""100%"">";
                Taxes += @"<table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""><tbody>";

                Taxes += "<tr><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">Sub Total</td><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" +
                    subTotal.ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                // Each fee, gratuity and tax row appears only when its amount is above zero; the
                // Sub Total row above always appears.
                if (rootCurrent.saleReceipts.ServiceFee > 0)
                {
                    Taxes += "<tr><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">Service Charge</td><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" +
                    rootCurrent.saleReceipts.ServiceFee.ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                }
                if (rootCurrent.saleReceipts.AreaFeeAmount > 0)
                {
                    Taxes += "<tr><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">" + AppSettings.GratuityName + "</td><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" +
                   rootCurrent.saleReceipts.AreaFeeAmount.ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                }
                if (rootCurrent.saleReceipts.PartyServiceFeeAmount > 0)
                {
                    Taxes += "<tr><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">" + AppSettings.ServiceChargeName + "</td><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" +
                   rootCurrent.saleReceipts.PartyServiceFeeAmount.ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                }
                if (rootCurrent.saleReceipts.AutoGratuityAmount > 0)
                {
                    Taxes += "<tr><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">" + AppSettings.AutoGratuityName + "</td><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" +
                   rootCurrent.saleReceipts.AutoGratuityAmount.ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                }
                if (rootCurrent.saleReceipts.TaxAmount > 0)
                {
                    Taxes += "<tr><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">Tax</td><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" +
                    rootCurrent.saleReceipts.TaxAmount.ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                }
                // SVCFeeAmount is not in the subtotal formula and is added on top of TotalAmount
                // in the Total row below.
                if (rootCurrent.saleReceipts.SVCFeeAmount > 0)
                {

                    Taxes += "<tr><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">" + AppSettings.TerminalInfo?.SVCFeeLable + "</td><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" +
                  rootCurrent.saleReceipts.SVCFeeAmount.ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                }

                // Total is TotalAmount plus SVCFeeAmount; for example 50 and 1.50 show as 51.50 in
                // the current culture's currency format.
                Taxes += "<tr><td style=\"font-weight:bold;padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">Total</td><td style=\"font-weight:bold;padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" + (rootCurrent.saleReceipts.TotalAmount + rootCurrent.saleReceipts.SVCFeeAmount).ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";

                // Tips and Final Total appear only when the transaction's gratuity is above zero;
                // Final Total adds it to the Total above, for example 51.50 + 8 = 59.50.
                if (rootCurrent.TransactionDetail.Gratuity > 0)
                {
                    Taxes += "<tr><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">Tips</td><td style=\"padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" +
                    rootCurrent.TransactionDetail.Gratuity.ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                    Taxes += "<tr><td style=\"font-weight:bold;padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"left\" width=\"50 % \">Final Total</td><td style=\"font-weight:bold;padding: 6px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 24px; \" align=\"right\" width=\"50 % \">" + (rootCurrent.saleReceipts.TotalAmount + rootCurrent.saleReceipts.SVCFeeAmount + rootCurrent.TransactionDetail.Gratuity).ToString("C", CultureInfo.CurrentCulture) + "</td></tr>";
                }

                Taxes += "</tbody></table></div>";

                // Fixed footer markup, identical on every receipt.
                string footer = "<div align=\"center\" width=\"100%\"><table style=\"width: 100%;\" border=\"0\" width=\"100%\" cellspacing=\"0\" cellpadding=\"0\"><tbody><tr><td style=\"padding: 10px 0; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 14px; line-height: 20px; color: #666;\" align=\"center\" bgcolor=\"#CCCCCC\"><p style=\"margin: 0;\">Copyright &copy; 2020 Sample POS Vendor - Point Of Sale Solution. All Rights Reserved.<br /><a style=\"color: #3a3b3c; text-decoration: none\\&quot;;\" href=\"\\&quot;http://www.pos-vendor.example\\&quot;\">Sample POS Vendor</a>, 100 Main St, Springfield, ST 00000 &emsp; USA. &copy; 2020</p></td></tr>";
                footer += "</tbody></table></div>";




                // The page is written only here, after every part is built, so an exception in any
                // earlier step leaves the builder empty.
                body.Append("<!DOCTYPE html>");
                body.Append("<html>");
                body.Append("<body>");
                body.Append(@"<div style=""max-width: 1200px; min-width: 700px; background-color: #CCCCCC;"" align=""center"">");
                body.Append(@"<div style=""max-width: 600px; min-width: 600px; background-color: #ffffff;"" align=""center"">");
                body.Append(textHeader);
                body.Append(Comments);
                body.Append(listOrder);
                body.Append(Taxes);
                body.Append("</div>");
                body.Append(footer);
                body.Append("</div>");
                body.Append("</body>");
                body.Append("</html>");
            }
            catch (Exception)
            {

            }
            // Returns the builder even after an exception, so a failed build yields an empty body
            // rather than an error.
            return body;
        }
    }
}
