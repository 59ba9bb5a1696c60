// Stand-in for GMap.NET's core types (not served by NuGet for this build): the geographic point,
// size and rectangle, the pixel point, the wheel zoom modes and the map providers, with the
// members that 018's tracking map uses.
using System;
using System.Net;

namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public struct SizeLatLng
    {
        public SizeLatLng(double heightLat, double widthLng)
        {
            HeightLat = heightLat;
            WidthLng = widthLng;
        }

        public double HeightLat { get; set; }
        public double WidthLng { get; set; }
    }

    /// <summary>
    /// Lat and Lng are the top left corner; the height runs south and the width east.
    /// </summary>
    public struct RectLatLng
    {
        public RectLatLng(PointLatLng location, SizeLatLng size)
        {
            Lat = location.Lat;
            Lng = location.Lng;
            HeightLat = size.HeightLat;
            WidthLng = size.WidthLng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
        public double HeightLat { get; set; }
        public double WidthLng { get; set; }

        public PointLatLng LocationTopLeft => new PointLatLng(Lat, Lng);
        public PointLatLng LocationRightBottom => new PointLatLng(Lat - HeightLat, Lng + WidthLng);
    }

    public struct GPoint
    {
        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; set; }
        public long Y { get; set; }
    }

    public enum MouseWheelZoomType
    {
        MousePositionAndCenter,
        MousePositionWithoutCenter,
        ViewCenter
    }
}

namespace GMap.NET.MapProviders
{
    /// <summary>
    /// A named tile source. The stand-in loads no tiles, so a provider is only its name.
    /// </summary>
    public class GMapProvider
    {
        /// <summary>
        /// The stub only stores this proxy and nothing here reads it, since no tiles are fetched;
        /// in GMap.NET tile requests go through it.
        /// </summary>
        public static IWebProxy WebProxy { get; set; }

        public GMapProvider(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class GMapProviders
    {
        public static readonly GMapProvider EmptyProvider = new GMapProvider(nameof(EmptyProvider));
        public static readonly GMapProvider OpenStreetMap = new GMapProvider(nameof(OpenStreetMap));
        public static readonly GMapProvider OpenStreet4UMap = new GMapProvider(nameof(OpenStreet4UMap));
        public static readonly GMapProvider OpenCycleMap = new GMapProvider(nameof(OpenCycleMap));
        public static readonly GMapProvider OpenCycleLandscapeMap = new GMapProvider(nameof(OpenCycleLandscapeMap));
        public static readonly GMapProvider OpenCycleTransportMap = new GMapProvider(nameof(OpenCycleTransportMap));
        public static readonly GMapProvider OpenStreetMapQuest = new GMapProvider(nameof(OpenStreetMapQuest));
        public static readonly GMapProvider OpenStreetMapQuestSattelite = new GMapProvider(nameof(OpenStreetMapQuestSattelite));
        public static readonly GMapProvider OpenStreetMapQuestHybrid = new GMapProvider(nameof(OpenStreetMapQuestHybrid));
        public static readonly GMapProvider OpenSeaMapHybrid = new GMapProvider(nameof(OpenSeaMapHybrid));
        public static readonly GMapProvider WikiMapiaMap = new GMapProvider(nameof(WikiMapiaMap));
        public static readonly GMapProvider BingMap = new GMapProvider(nameof(BingMap));
        public static readonly GMapProvider BingSatelliteMap = new GMapProvider(nameof(BingSatelliteMap));
        public static readonly GMapProvider BingHybridMap = new GMapProvider(nameof(BingHybridMap));
        public static readonly GMapProvider YahooMap = new GMapProvider(nameof(YahooMap));
        public static readonly GMapProvider YahooSatelliteMap = new GMapProvider(nameof(YahooSatelliteMap));
        public static readonly GMapProvider YahooHybridMap = new GMapProvider(nameof(YahooHybridMap));
        public static readonly GMapProvider GoogleMap = new GMapProvider(nameof(GoogleMap));
        public static readonly GMapProvider GoogleSatelliteMap = new GMapProvider(nameof(GoogleSatelliteMap));
        public static readonly GMapProvider GoogleHybridMap = new GMapProvider(nameof(GoogleHybridMap));
        public static readonly GMapProvider GoogleTerrainMap = new GMapProvider(nameof(GoogleTerrainMap));
        public static readonly GMapProvider GoogleChinaMap = new GMapProvider(nameof(GoogleChinaMap));
        public static readonly GMapProvider GoogleChinaSatelliteMap = new GMapProvider(nameof(GoogleChinaSatelliteMap));
        public static readonly GMapProvider GoogleChinaHybridMap = new GMapProvider(nameof(GoogleChinaHybridMap));
        public static readonly GMapProvider GoogleChinaTerrainMap = new GMapProvider(nameof(GoogleChinaTerrainMap));
        public static readonly GMapProvider GoogleKoreaMap = new GMapProvider(nameof(GoogleKoreaMap));
        public static readonly GMapProvider GoogleKoreaSatelliteMap = new GMapProvider(nameof(GoogleKoreaSatelliteMap));
        public static readonly GMapProvider GoogleKoreaHybridMap = new GMapProvider(nameof(GoogleKoreaHybridMap));
        public static readonly GMapProvider NearMap = new GMapProvider(nameof(NearMap));
        public static readonly GMapProvider NearHybridMap = new GMapProvider(nameof(NearHybridMap));
        public static readonly GMapProvider OviMap = new GMapProvider(nameof(OviMap));
        public static readonly GMapProvider OviSatelliteMap = new GMapProvider(nameof(OviSatelliteMap));
        public static readonly GMapProvider OviHybridMap = new GMapProvider(nameof(OviHybridMap));
        public static readonly GMapProvider OviTerrainMap = new GMapProvider(nameof(OviTerrainMap));
        public static readonly GMapProvider YandexMap = new GMapProvider(nameof(YandexMap));
        public static readonly GMapProvider YandexSatelliteMap = new GMapProvider(nameof(YandexSatelliteMap));
        public static readonly GMapProvider YandexHybridMap = new GMapProvider(nameof(YandexHybridMap));
        public static readonly GMapProvider LithuaniaMap = new GMapProvider(nameof(LithuaniaMap));
        public static readonly GMapProvider Lithuania3dMap = new GMapProvider(nameof(Lithuania3dMap));
        public static readonly GMapProvider LithuaniaOrtoFotoMap = new GMapProvider(nameof(LithuaniaOrtoFotoMap));
        public static readonly GMapProvider LithuaniaOrtoFotoOldMap = new GMapProvider(nameof(LithuaniaOrtoFotoOldMap));
        public static readonly GMapProvider LithuaniaHybridMap = new GMapProvider(nameof(LithuaniaHybridMap));
        public static readonly GMapProvider LithuaniaHybridOldMap = new GMapProvider(nameof(LithuaniaHybridOldMap));
        public static readonly GMapProvider LithuaniaTOP50Map = new GMapProvider(nameof(LithuaniaTOP50Map));
        public static readonly GMapProvider LatviaMap = new GMapProvider(nameof(LatviaMap));
        public static readonly GMapProvider MapBenderWMSdemoMap = new GMapProvider(nameof(MapBenderWMSdemoMap));
        public static readonly GMapProvider TurkeyMap = new GMapProvider(nameof(TurkeyMap));
        public static readonly GMapProvider CloudMadeMap = new GMapProvider(nameof(CloudMadeMap));
        public static readonly GMapProvider SpainMap = new GMapProvider(nameof(SpainMap));
        public static readonly GMapProvider CzechMap = new GMapProvider(nameof(CzechMap));
        public static readonly GMapProvider CzechSatelliteMap = new GMapProvider(nameof(CzechSatelliteMap));
        public static readonly GMapProvider CzechHybridMap = new GMapProvider(nameof(CzechHybridMap));
        public static readonly GMapProvider CzechTuristMap = new GMapProvider(nameof(CzechTuristMap));
        public static readonly GMapProvider CzechHistoryMap = new GMapProvider(nameof(CzechHistoryMap));
        public static readonly GMapProvider ArcGIS_Imagery_World_2D_Map = new GMapProvider(nameof(ArcGIS_Imagery_World_2D_Map));
        public static readonly GMapProvider ArcGIS_ShadedRelief_World_2D_Map = new GMapProvider(nameof(ArcGIS_ShadedRelief_World_2D_Map));
        public static readonly GMapProvider ArcGIS_StreetMap_World_2D_Map = new GMapProvider(nameof(ArcGIS_StreetMap_World_2D_Map));
        public static readonly GMapProvider ArcGIS_Topo_US_2D_Map = new GMapProvider(nameof(ArcGIS_Topo_US_2D_Map));
        public static readonly GMapProvider ArcGIS_World_Physical_Map = new GMapProvider(nameof(ArcGIS_World_Physical_Map));
        public static readonly GMapProvider ArcGIS_World_Shaded_Relief_Map = new GMapProvider(nameof(ArcGIS_World_Shaded_Relief_Map));
        public static readonly GMapProvider ArcGIS_World_Street_Map = new GMapProvider(nameof(ArcGIS_World_Street_Map));
        public static readonly GMapProvider ArcGIS_World_Terrain_Base_Map = new GMapProvider(nameof(ArcGIS_World_Terrain_Base_Map));
        public static readonly GMapProvider ArcGIS_World_Topo_Map = new GMapProvider(nameof(ArcGIS_World_Topo_Map));
        public static readonly GMapProvider ArcGIS_DarbAE_Q2_2011_NAVTQ_Eng_V5_Map = new GMapProvider(nameof(ArcGIS_DarbAE_Q2_2011_NAVTQ_Eng_V5_Map));
    }
}
