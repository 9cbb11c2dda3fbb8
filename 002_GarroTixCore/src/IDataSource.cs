/*
 * Declares a contract for loading, saving and resetting string data by source name.
 */
namespace GarroTix.Core
{
    public interface IDataSource
    {
        string Data { get; }
        string LoadData(string dataSourceName);
        void SaveData(string dataSourceName, string data);
        void Reset(string dataSourceName);
    }
}
