/*
 * Generic asynchronous read from and write to a JSON file path; the public modifiers on these
 * members change nothing.
 */
namespace App.Core.Services
{
    public interface IJsonSerializationService
    {
        public Task<TObject> ReadFromJsonFile<TObject>(string path);

        public Task WriteToJsonFile<TObject>(string path, TObject data);
    }
}
