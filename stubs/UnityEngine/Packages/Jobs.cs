// Stand-in for the Unity engine's package Unity.Jobs.
// Jobs run on the CPU: Schedule runs every index at once (in batches, over Parallel.For), each
// batch on its own copy of the job struct, so results leave the job only through NativeArrays.
// The returned handle is already complete.
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        public void Complete() { }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            if (arrayLength < 0) throw new ArgumentOutOfRangeException(nameof(arrayLength));
            int batch = Math.Max(1, innerloopBatchCount);
            int batches = (arrayLength + batch - 1) / batch;
            try
            {
                Parallel.For(0, batches, b =>
                {
                    T job = jobData;
                    int end = Math.Min(arrayLength, (b + 1) * batch);
                    for (int i = b * batch; i < end; i++) job.Execute(i);
                });
            }
            catch (AggregateException e) when (e.InnerExceptions.Count > 0)
            {
                ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
            }
            return default;
        }
    }
}
