// Part of the stand-in for the POS back-end (which can't be had here): the
// "ForceModifierTemplate" facade (Services/Data/ForceModifierTemplatesService.cs): the forced
// modifier templates, each with its ForcedModifier JSON (the same string the items of that
// template carry in Item.ForcedModifier).
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class ForceModifierTemplateFacade
    {
        public const string Name = "ForceModifierTemplate";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "GetAllForceModifierTemplate", GetAll);
        }

        /// <summary>Session table + Store. Reply: RootModel {"ForceModifierTemplateTable":[…]}.</summary>
        private static object GetAll(PosRequest request)
        {
            return StoreScope.Reply(request, new[] { "ForceModifierTemplateTable" }, (data, store) => new Dictionary<string, object?>
            {
                ["ForceModifierTemplateTable"] = data.TemplateRows(),
            });
        }
    }
}
