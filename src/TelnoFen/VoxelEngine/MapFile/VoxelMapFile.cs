/*
 * Holds the raw bytes of a map file and the chunk headers parsed from them. It reads a chunk's
 * stored data back into a live chunk on request. It can also save the current world under a new
 * timestamped name. Parsing is handed to MapFileDeserializeTask over a MemoryStream of the bytes,
 * and the resulting headers are indexed by chunk Index3D.
 */
using System;
using System.IO;
using UnityEngine;

namespace TelnoFen.VoxelEngine.MapFile
{
    public class VoxelMapFile
    {
        public byte[] Data { get; private set; }
        private Array3D<ChunkHeader> Headers;

        public VoxelMapFile(byte[] data, bool readAllChunks)
        {
            Data = data;
            MemoryStream ms = new MemoryStream(data);
            MapFileDeserializeTask deserializeTask = new MapFileDeserializeTask(ms, true);
            deserializeTask.readAllChunks = readAllChunks;
            deserializeTask.Start();
            // Headers is read from the task as soon as Start returns.
            Headers = deserializeTask.ChunksHeaders;
        }

        /// <summary>
        /// The header is looked up by the chunk's Index3D; a chunk with no stored header is left as
        /// it is.
        /// </summary>
        internal void LoadChunk(BinaryReader reader, VoxelChunk chunk)
        {
            ChunkHeader header = Headers[chunk.Index3D];
            if (header != null)
            {
                MapFileDeserializeTask.ReadChunkData(chunk, reader, header);
            }
        }


        /// <summary>
        /// Writes the current map into a SavedMaps folder placed beside the Assets folder. The name
        /// is NewMap_ plus the local date and time formatted as yyyyMMdd_HHmmss, so each save
        /// within the same second reuses one name. Both the OldFormat serializer and
        /// MapFileSerializeTask are started on the same path, one after the other.
        /// </summary>
        public static void SaveCurrentMap()
        {
            //Step 1: Подготовим папку для сохранений
            string SavedMapsFolder = Path.Combine(Application.dataPath.Replace("Assets", string.Empty), "SavedMaps");

            //Step 2: Составим имя, использую текущую дату и время.
            DateTime date = DateTime.Now;
            string mapName = "NewMap_" + date.ToString("yyyyMMdd_HHmmss");

            //Step 3: Соберём полный путь до сохранения карты.
            var savePath = Path.Combine(SavedMapsFolder, mapName);

            //Step 4: Убедимся, что папка сохранений существует
            Directory.CreateDirectory(SavedMapsFolder);

            //Step 5: Делаем сохранение
            OldFormat.VoxelMapFileSerializeTask task = new OldFormat.VoxelMapFileSerializeTask(savePath, true);
            task.Start();

            MapFileSerializeTask serializeTask = new MapFileSerializeTask(savePath, true);
            serializeTask.Start();
        }
    }
}
