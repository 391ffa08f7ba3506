/*
 * Generic async contract for storing items of type T: add, update, delete or fetch one by string
 * id, and list all with an optional refresh flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalsaNor.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
