namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// Lookup table of key names by row and column; ME_CustomStep.Name indexes it as [row, col], so
    /// it holds 5 rows of 14 columns.
    /// </summary>
    public class ME_list
    {
        /// <summary>
        /// Empty entries mark positions that have no key, so a step pointing at one shows an empty
        /// name.
        /// </summary>
        public static readonly string[,] keyStr =
        {
            {
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(50684), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19222),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(1086), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19228),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(4806), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(6026),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19234), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19240),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19246), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19252),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(4800), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(3516),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19258), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19264)
            },
            {
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19338), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19348),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19354), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19360),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19366), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19372),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19378), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19384),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19390), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19396),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19402), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19408),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19414), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19420)
            },
            {
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19496), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19508),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19514), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19520),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19526), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19532),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19538), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19544),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19550), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19556),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19562), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19568),
                "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19574)
            },
            {
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19642), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19660),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19666), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19672),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19678), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19684),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19690), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19696),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19702), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(17728),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19708), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19714),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19732), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19158)
            },
            {
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19800), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19816),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19830), "",
                "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19844),
                "", "",
                "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19858),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19888), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19896),
                MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19902), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19908)
            }
        };
    }
}
