/*
 * Declares disposable CRUD access to ForceModifierTemplates records keyed by a string ID. The
 * plural members add s to the type name as it stands, giving GetAllForceModifierTemplatessData and
 * DeleteAllForceModifierTemplatess.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface IForceModifierTemplatesRepository:IDisposable
    {
        List<ForceModifierTemplates> GetAllForceModifierTemplatessData();
        ForceModifierTemplates GetForceModifierTemplatesData(string ForceModifierTemplatesID);
        void DeleteAllForceModifierTemplatess();
        void DeleteForceModifierTemplates(string ForceModifierTemplatesID);
        void InsertForceModifierTemplates(ForceModifierTemplates ForceModifierTemplates);
        void UpdateForceModifierTemplates(ForceModifierTemplates ForceModifierTemplates);
    }
}
