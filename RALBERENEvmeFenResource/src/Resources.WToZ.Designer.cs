namespace RALBEREN.EvmeFen.Resource {
    public partial class Resources {
        
        public static string WaveformTypeTwelveLead_Lead_I {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_I", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_II {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_II", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_III {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_III", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_Pads {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_Pads", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_V {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_V", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_V1 {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_V1", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_V2 {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_V2", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_V3 {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_V3", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_V4 {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_V4", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_V5 {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_V5", resourceCulture);
            }
        }
        
        public static string WaveformTypeTwelveLead_Lead_V6 {
            get {
                return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_V6", resourceCulture);
            }
        }
        
        public static string WaveformTypeUnknown {
            get {
                return ResourceManager.GetString("WaveformTypeUnknown", resourceCulture);
            }
        }
        
        public static string WaveformWithUnitsLabel {
            get {
                return ResourceManager.GetString("WaveformWithUnitsLabel", resourceCulture);
            }
        }
        
        public static string WeightUnitsGrams {
            get {
                return ResourceManager.GetString("WeightUnitsGrams", resourceCulture);
            }
        }
        
        public static string WeightUnitsKilograms {
            get {
                return ResourceManager.GetString("WeightUnitsKilograms", resourceCulture);
            }
        }
        
        public static string WeightUnitsNone {
            get {
                return ResourceManager.GetString("WeightUnitsNone", resourceCulture);
            }
        }
        
        public static string WeightUnitsPounds {
            get {
                return ResourceManager.GetString("WeightUnitsPounds", resourceCulture);
            }
        }
        
        public static string WriteFileFailed {
            get {
                return ResourceManager.GetString("WriteFileFailed", resourceCulture);
            }
        }
        
        public static string XCasesCreatedInYSeconds {
            get {
                return ResourceManager.GetString("XCasesCreatedInYSeconds", resourceCulture);
            }
        }
        
        public static string XItemsFailed {
            get {
                return ResourceManager.GetString("XItemsFailed", resourceCulture);
            }
        }
        
        public static string XmitMethodFax {
            get {
                return ResourceManager.GetString("XmitMethodFax", resourceCulture);
            }
        }
        
        public static string XmitMethodMuse {
            get {
                return ResourceManager.GetString("XmitMethodMuse", resourceCulture);
            }
        }
        
        public static string XSeriesCaseService {
            get {
                return ResourceManager.GetString("XSeriesCaseService", resourceCulture);
            }
        }
        
        public static string XSeriesStaticIP {
            get {
                return ResourceManager.GetString("XSeriesStaticIP", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string ZeroStatusNotZeroed {
            get {
                return ResourceManager.GetString("ZeroStatusNotZeroed", resourceCulture);
            }
        }
        
        public static string ZeroStatusRejected {
            get {
                return ResourceManager.GetString("ZeroStatusRejected", resourceCulture);
            }
        }
        
        public static string ZeroStatusZeroed {
            get {
                return ResourceManager.GetString("ZeroStatusZeroed", resourceCulture);
            }
        }
    }
}

internal interface IEntryProvider {
    IStateProbe GetProbe();
}

internal interface IStateProbe {
    bool IsReady();
    object GetValue();
    void Refresh();
}

internal interface IResettable {
    void Reset();
}
