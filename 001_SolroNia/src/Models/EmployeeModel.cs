/*
 * Holds one employee's record as a flat set of public read/write properties: identity and login,
 * name and contact details, store and security-group links, and pay and break settings. No member
 * has logic beyond a plain get and set, so nothing is derived, validated or kept in step. Two
 * constructors exist: one takes 46 arguments and copies them across, and an empty one leaves every
 * property at its default. Properties that neither constructor sets stay null for strings, false
 * for bools and 0 for numbers until a caller assigns them.
 */
namespace SolroNia.Models
{
    public class EmployeeModel
    {
        /// <summary>
        /// EmployeeID is an int, while StoreID and SecurityGroupID are strings, so comparing or
        /// joining on these IDs needs a conversion.
        /// </summary>
        public int EmployeeID { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeCard { get; set; }
        public string LoginName { get; set; }
        public string LoginPassword { get; set; }
        public double CommissionRate { get; set; }
        public string EmployeeFirstName { get; set; }
        public string EmployeeMiddleName { get; set; }
        public string EmployeeLastName { get; set; }
        public string EmployeePhone1 { get; set; }
        public string EmployeePhone2 { get; set; }
        public string EmployeeEmail { get; set; }
        public string EmployeeAddress { get; set; }
        public string EmployeeCity { get; set; }
        public string EmployeeState { get; set; }
        public string EmployeeCountry { get; set; }
        public string EmployeeZipCode { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// FullName, FullName2 and Address are stored separately from the name and address parts.
        /// No code in this class builds them from those parts, so they only match the parts if
        /// whoever sets them keeps them matched.
        /// </summary>
        public string FullName { get; set; }
        public string Address { get; set; }
        public bool IsSalePerson { get; set; }
        /// <summary>
        /// BirthDate and StartWorkDate are kept as text with no parsing or format check, so any
        /// string passed in, including null or an empty one, is stored unchanged.
        /// </summary>
        public string BirthDate { get; set; }
        public string StartWorkDate { get; set; }
        public bool Enable { get; set; }
        public string StoreID { get; set; }
        public string StoreName { get; set; }
        public int ScheduleIndex { get; set; }
        public double HourlyWage { get; set; }
        public string EmployeeImage { get; set; }
        public bool IsHourlyWage { get; set; }
        public bool IsDailyOverTime { get; set; }
        /// <summary>
        /// Each of the worked-period and length ints is stored regardless of its matching flag. For
        /// example, RestBreakLength keeps its value even when IsRestBreak is false, so readers
        /// should check the flag before using the number.
        /// </summary>
        public int DailyOverTimeWorkedPeriod { get; set; }
        public bool IsCommission { get; set; }
        public bool IsPaidRestBreak { get; set; }
        public int RestBreakWorkedPeriod { get; set; }
        public int RestBreakLength { get; set; }
        public bool IsSimpleMealBreak { get; set; }
        public int MealBreakWorkedPeriod { get; set; }
        public int MealBreakLength { get; set; }
        /// <summary>
        /// HourlyWageOT is set on its own and is not computed from HourlyWage. An employee
        /// constructed with HourlyWage 10 and HourlyWageOT 0 keeps 0 for overtime.
        /// </summary>
        public double HourlyWageOT { get; set; }
        public bool IsAutoClockOut { get; set; }
        /// <summary>
        /// MaximumAutoClockOut is a string, unlike the int period fields around it, so any
        /// arithmetic on it needs parsing first.
        /// </summary>
        public string MaximumAutoClockOut { get; set; }
        public bool IsRestBreak { get; set; }
        public bool IsMealBreak { get; set; }
        public string SecurityGroupID { get; set; }
        public string SecurityGroupName { get; set; }
        /// <summary>
        /// FullName2 and every property declared after it through WorkstationID are not parameters
        /// of the full constructor. Ten properties, counted from this line to the last, stay at
        /// their defaults after that constructor runs and must be assigned separately.
        /// </summary>
        public string FullName2 { get; set; }
        public bool DoNotAllowUserToClockOutBeforeCloseAllTickets { get; set; }
        public string FingerPrintID { get; set; }
        public string FingerPrintIDImage { get; set; }
        public string FingerPrintID2 { get; set; }
        public string FingerPrintID2Image { get; set; }
        public string Language { get; set; }
        public int CurrentRolesID { get; set; }
        public bool IsUsingRoleWage { get; set; }
        public string WorkstationID { get; set; }

        #region Constructors   
        // 1
        public EmployeeModel(int employeeID, string employeeCode, string employeeCard, string loginName,
            string loginPassword, double commissionRate, string employeeFirstName, string employeeMiddleName,
            string employeeLastName, string employeePhone1, string employeePhone2, string employeeEmail,
            string employeeAddress, string employeeCity, string employeeState, string employeeCountry,
            string employeeZipCode, string description, string fullName, string address, bool isSalePerson,
            string birthDate, string startWorkDate, bool enable, string storeID, string storeName,
            int scheduleIndex, double hourlyWage, string employeeImage, bool isHourlyWage, bool isDailyOverTime,
            int dailyOverTimeWorkedPeriod, bool isCommission, bool isPaidRestBreak, int restBreakWorkedPeriod,
            int restBreakLength, bool isSimpleMealBreak, int mealBreakWorkedPeriod, int mealBreakLength,
            double hourlyWageOT, bool isAutoClockOut, string maximumAutoClockOut, bool isRestBreak,
            bool isMealBreak, string securityGroupID, string securityGroupName)
        {
            // Each assignment copies its argument with no null, range or sign check, so negative
            // lengths or null strings pass straight into the object.
            EmployeeID = employeeID;
            EmployeeCode = employeeCode;
            EmployeeCard = employeeCard;
            LoginName = loginName;
            LoginPassword = loginPassword;
            CommissionRate = commissionRate;
            EmployeeFirstName = employeeFirstName;
            EmployeeMiddleName = employeeMiddleName;
            EmployeeLastName = employeeLastName;
            EmployeePhone1 = employeePhone1;
            EmployeePhone2 = employeePhone2;
            EmployeeEmail = employeeEmail;
            EmployeeAddress = employeeAddress;
            EmployeeCity = employeeCity;
            EmployeeState = employeeState;
            EmployeeCountry = employeeCountry;
            EmployeeZipCode = employeeZipCode;
            Description = description;
            FullName = fullName;
            Address = address;
            IsSalePerson = isSalePerson;
            BirthDate = birthDate;
            StartWorkDate = startWorkDate;
            Enable = enable;
            StoreID = storeID;
            StoreName = storeName;
            ScheduleIndex = scheduleIndex;
            HourlyWage = hourlyWage;
            EmployeeImage = employeeImage;
            IsHourlyWage = isHourlyWage;
            IsDailyOverTime = isDailyOverTime;
            DailyOverTimeWorkedPeriod = dailyOverTimeWorkedPeriod;
            IsCommission = isCommission;
            IsPaidRestBreak = isPaidRestBreak;
            RestBreakWorkedPeriod = restBreakWorkedPeriod;
            RestBreakLength = restBreakLength;
            IsSimpleMealBreak = isSimpleMealBreak;
            MealBreakWorkedPeriod = mealBreakWorkedPeriod;
            MealBreakLength = mealBreakLength;
            HourlyWageOT = hourlyWageOT;
            IsAutoClockOut = isAutoClockOut;
            MaximumAutoClockOut = maximumAutoClockOut;
            IsRestBreak = isRestBreak;
            IsMealBreak = isMealBreak;
            SecurityGroupID = securityGroupID;
            SecurityGroupName = securityGroupName;
        }

        #endregion

        #region Constructors
        // 2
        public EmployeeModel()
        {
        }

        #endregion
    }

}
