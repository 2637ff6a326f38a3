using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies
{
    /// <summary>
    /// Declared in SolroNia.Database.Servcies, not the Interface sub-namespace the sibling
    /// repositories use.
    /// </summary>
    public interface ICategoryRepository:IDisposable
    {
        List<Category> GetAllCategorysData();
        Category GetCategoryData(int CategoryID);
        void DeleteAllCategorys();
        void DeleteCategory(int CategoryID);
        void InsertCategory(Category Category);
        void UpdateCategory(Category Category);
    }
}
