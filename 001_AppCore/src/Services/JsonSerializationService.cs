/*
 * Reads and writes whole objects as JSON text, using injected stream factories and a JSON
 * converter.
 */
using Common.Adapter;
using System.Threading.Tasks;

namespace App.Core.Services
{
    public class JsonSerializationService : IJsonSerializationService
    {
        private readonly IJsonConvert _jsonConvert;
        private readonly IStreamReaderFactory _streamReaderFactory;
        private readonly IStreamWriterFactory _streamWriterFactory;

        public JsonSerializationService(IJsonConvert jsonConvert, IStreamReaderFactory streamReaderFactory,
            IStreamWriterFactory streamWriterFactory)
        {
            _jsonConvert = jsonConvert;
            _streamReaderFactory = streamReaderFactory;
            _streamWriterFactory = streamWriterFactory;
        }

        public async Task<TObject> ReadFromJsonFile<TObject>(string path)
        {
            // The whole file is read into memory before it is deserialized. The reader is disposed
            // when the block exits, even if deserializing throws.
            using (var reader = _streamReaderFactory.NewStreamReader(path))
            {
                var rawData = await reader.ReadToEndAsync();
                return _jsonConvert.DeserializeObject<TObject>(rawData);
            }
        }

        public async Task WriteToJsonFile<TObject>(string path, TObject data)
        {
            // The object is serialized in full before anything is written. The writer is disposed
            // only after the awaited write completes.
            using (var writer = _streamWriterFactory.NewStreamWriter(path))
            {
                var rawData = _jsonConvert.SerializeObject(data);
                await writer.WriteAsync(rawData);
            }
        }
    }
}
