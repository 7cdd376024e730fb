/*
 * Reuses the job setup inspector unchanged for A_EnableStationJobs actions.
 */
using System;

namespace LevelEditor
{
    class LE_LI_EnableSideJobs : LE_LI_SetupJobs
    {
        protected override Type InspectingType => typeof(A_EnableStationJobs);
    }
}
