using System;

namespace MiraLor.HappyFlow
{
    public sealed class HappyFlowState
    {
        public int CurrentSurveyVersion { get; set; }
        public int ProductLaunches { get; set; }
        public bool PermanentOptOut { get; set; }
        public DateTime LastDisplayUtc { get; set; }
        public DateTime OutcomeCooldownExpiryUtc { get; set; }
        public int OpenedDocuments { get; set; }
        public int SavedDocuments { get; set; }
    }
}
