// Part of the stand-in for the POS back-end (which can't be had here): the phone requests
// (NewProcessPhoneRequest: an action and a payload, no facade) of the menu download.
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class PhoneRequests
    {
        /// <summary>Phone requests are registered with an empty facade.</summary>
        public const string Facade = "";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Facade, "EmployeeSecurityGroupAndRightDetails", SecurityGroupsAndRights);
            dispatcher.Add(Facade, "GetTimeCategoryAndDetail", TimeCategories);
        }

        /// <summary>
        /// No payload. Reply: RootModel {"EmployeeSecurityGroups":[…],"SecurityGroupRightDetails":[…]}:
        /// the group of each employee and one row per (group, right).
        /// </summary>
        private static object SecurityGroupsAndRights(PosRequest request)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                return new Dictionary<string, object?>
                {
                    ["EmployeeSecurityGroups"] = data.EmployeeGroupRows(),
                    ["SecurityGroupRightDetails"] = data.AllRightDetails(),
                };
            }
        }

        /// <summary>
        /// No payload. Reply: {"TimeCategoryAndDetail":[…]}: the menu schedule (an enabled row
        /// hides its DepartmentID on the days and between the times it names).
        /// </summary>
        private static object TimeCategories(PosRequest request)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                return new Dictionary<string, object?>
                {
                    ["TimeCategoryAndDetail"] = data.TimeCategories.ToList(),
                };
            }
        }
    }
}
