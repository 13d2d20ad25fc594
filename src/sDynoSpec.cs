/// <summary>
/// Turns a car ID into localized spec text: each property puts the ID into its own key pattern and
/// returns what Language.Get gives for that key. Nothing is cached, so every read formats and looks
/// up again.
/// </summary>
public struct sDynoSpec {
    /// <summary>
    /// Each pattern has one {0} slot for the car ID, so for ID 7 this one becomes car7_name, and
    /// the other patterns follow the same shape.
    /// </summary>
    private const string DYNOSPEC_NAME = "car{0}_name";
    private const string DYNOSPEC_BODY_STYLE = "car{0}_body_style";
    private const string DYNOSPEC_LAYOUT = "car{0}_layout";
    private const string DYNOSPEC_ENGINE = "car{0}_engine";
    private const string DYNOSPEC_TRANSMISSION = "car{0}_transmission";
    private const string DYNOSPEC_WHEEL_BASE = "car{0}_wheel_base";
    private const string DYNOSPEC_LENGTH = "car{0}_length";
    private const string DYNOSPEC_WIDTH = "car{0}_width";
    private const string DYNOSPEC_HEIGHT = "car{0}_height";
    private const string DYNOSPEC_CURB_WEIGTH = "car{0}_curb_weigth";
    private const string DYNOSPEC_ENGINE_SPEC = "car{0}_engine_spec";
    
    /// <summary>
    /// This is the only state, and it is set once in the constructor. A default-constructed struct
    /// holds 0 here, so its keys read car0_...
    /// </summary>
    private int m_carID;
    
    public sDynoSpec(int CarID){
        m_carID = CarID;    
    }
    public string Name {
        get {return Language.Get(string.Format(DYNOSPEC_NAME,m_carID));}
    }
    public string BodyStyle {
        get {return Language.Get(string.Format(DYNOSPEC_BODY_STYLE,m_carID));}
    }
    public string Layout {
        get {return Language.Get(string.Format(DYNOSPEC_LAYOUT,m_carID));}
    }
    public string Engine {
        get {return Language.Get(string.Format(DYNOSPEC_ENGINE,m_carID));}
    }
    public string Transmission {
        get {return Language.Get(string.Format(DYNOSPEC_TRANSMISSION,m_carID));}
    }
    public string WheelBase {
        get {return Language.Get(string.Format(DYNOSPEC_WHEEL_BASE,m_carID));}
    }
    public string Length {
        get {return Language.Get(string.Format(DYNOSPEC_LENGTH,m_carID));}
    }
    public string Width {
        get {return Language.Get(string.Format(DYNOSPEC_WIDTH,m_carID));}
    }
    public string Heigth {
        get {return Language.Get(string.Format(DYNOSPEC_HEIGHT,m_carID));}
    }
    /// <summary>
    /// The key comes from the pattern spelled curb_weigth, so the text must be stored under that
    /// exact key.
    /// </summary>
    public string CurbWeight {
        get {return Language.Get(string.Format(DYNOSPEC_CURB_WEIGTH,m_carID));}
    }
    public string EngineSpec {
        get {return Language.Get(string.Format(DYNOSPEC_ENGINE_SPEC,m_carID));}
    }
}
