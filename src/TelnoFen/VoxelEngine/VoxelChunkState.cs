/*
 * Lists the chunk pipeline states as single-bit flags from Null (1) up to Generate (1048576), and
 * defines unions of them as masks for testing groups of states. The masks are used through
 * VoxelChunk.Is with filter set, while plain states are compared by equality.
 */
using System;

namespace TelnoFen.VoxelEngine
{
    /// <summary>
    /// Состояние чанка
    /// Здесь описаны флаги
    /// Если попарно сложить состояния получится состояния группы
    /// </summary>
    public class VoxelChunkState
    {
        public const int Null = 1;
        public const int ReadyToLoad = 2;
        public const int Loading = 4;
        public const int Loaded = 8;
        public const int ReadyToApplyLogic = 16;
        public const int ApplyingLogic = 32;
        public const int LogicApplied = 64;
        public const int ReadyToFindLight = 128;
        public const int FindingLight = 256;
        public const int LightFound = 512;
        public const int ReadyToSpreadLight = 1024;
        public const int SpreadingLight = 2048;
        public const int LightSpread = 4096;
        public const int ReadyToRender = 8192;
        public const int Rendering = 16384;
        public const int ReadyToFlushMesh = 32768;
        public const int Rendered = 65536;
        public const int ReadyToClear = 131072;
        public const int ReadyToUpdate = 262144;
        public const int ReadyToGenerate = 524288;
        public const int Generate = 1048576;

        /// <summary>
        /// Same bit as Rendered, and VoxelChunk.Interactable uses it as a lower bound on State.
        /// </summary>
        public const int IsInteractive = 65536;
        /// <summary>
        /// Every positive bit except Null.
        /// </summary>
        public const int NotNull = int.MaxValue ^ Null;
        /// <summary>
        /// Loaded | LightSpread = 4104.
        /// </summary>
        public const int NotVisibleAndIdle = Loaded | LightSpread;
        /// <summary>
        /// Every positive bit except Null, ReadyToLoad and Loading.
        /// </summary>
        public const int IsLoaded = int.MaxValue ^ (Null | ReadyToLoad | Loading);
        /// <summary>
        /// All waiting states: 2 | 16 | 128 | 1024 | 8192 | 32768 = 42130.
        /// </summary>
        public const int InQueue = ReadyToLoad | ReadyToApplyLogic | ReadyToFindLight | ReadyToSpreadLight | ReadyToRender | ReadyToFlushMesh;
        /// <summary>
        /// All working states: 4 | 32 | 256 | 2048 | 16384 = 18724.
        /// </summary>
        public const int IsInProcess = Loading | ApplyingLogic | FindingLight | SpreadingLight | Rendering;
        /// <summary>
        /// All states where a stage is finished: 8 | 64 | 512 | 4096 = 4680.
        /// </summary>
        public const int IsIdle = Loaded | LogicApplied | LightFound | LightSpread;
        /// <summary>
        /// Every positive bit except Null, Rendered and ReadyToUpdate.
        /// </summary>
        public const int IsAbleToDispose = int.MaxValue ^ (Null | Rendered | ReadyToUpdate);

        /// <summary>
        /// Names exact single states only. A combined mask such as InQueue prints as
        /// undefined(42130), and IsInteractive prints as Rendered because it shares that value.
        /// </summary>
        public static string ToString(int state)
        {
            switch(state)
            {
                case Null: return "Null";
                case ReadyToLoad: return "ReadyToLoad";
                case Loading: return "Loading";
                case Loaded: return "Loaded";
                case ReadyToApplyLogic: return "ReadyToApplyLogic";
                case ApplyingLogic: return "ApplyingLogic";
                case LogicApplied: return "LogicApplied";
                case ReadyToFindLight: return "ReadyToFindLight";
                case FindingLight: return "FindingLight";
                case LightFound: return "LightFound";
                case ReadyToSpreadLight: return "ReadyToSpreadLight";
                case SpreadingLight: return "SpreadingLight";
                case LightSpread: return "LightSpread";
                case ReadyToRender: return "ReadyToRender";
                case Rendering: return "Rendering";
                case ReadyToFlushMesh: return "ReadyToFlushMesh";
                case Rendered: return "Rendered";
                case ReadyToClear: return "ReadyToClear";
                case ReadyToUpdate: return "ReadyToUpdate";
                case ReadyToGenerate: return "ReadyToGenerate";
                case Generate: return "Generate";
            }
            return String.Format("undefined({0})", state);
        }
    }
}
