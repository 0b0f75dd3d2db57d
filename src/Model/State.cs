/*
 * Plain container with one slot each for Nvidia, AMD and Intel GPU data, all null until assigned.
 */
using HPGraphicsAnalytics.Common;
using HPGraphicsAnalytics.AMD;
using HPGraphicsAnalytics.Nvidia;
using HPGraphicsAnalytics.Intel;

namespace TouchpointGpuInfo.Model
{
    public class State
    {
        public Nvidia nvidia;
        public AMD amd;
        public Intel intel;

        public State() { }
    }
}
