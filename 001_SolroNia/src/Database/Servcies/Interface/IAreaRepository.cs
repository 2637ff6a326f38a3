/*
 * Declares CRUD access to Area records keyed by a string ID. It extends IDisposable, so
 * implementations are disposed after use.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface IAreaRepository:IDisposable
    {
        List<Area> GetAllAreasData();
        Area GetAreaData(string AreaID);
        void DeleteAllAreas();
        void DeleteArea(string AreaID);
        void InsertArea(Area Area);
        void UpdateArea(Area Area);
    }
}
