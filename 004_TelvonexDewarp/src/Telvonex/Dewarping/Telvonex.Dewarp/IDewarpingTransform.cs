#pragma warning disable 1591

namespace ValleRa {
    
    
    /// <summary>
    /// Members must keep their declared order, because reordering, inserting or removing one shifts
    /// the vtable slots that later calls land on.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("C15B411B-AC23-46B7-B319-093CB3E158A9")]
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    public interface IDewarpingTransform {
        
        /// <summary>
        /// Marshaled both ways as a SAFEARRAY of VT_R8 doubles; the In attribute on the setter
        /// sends the array into the call without copying changes back.
        /// </summary>
        double[] LensProfile {
            [global::System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_R8)]
            get;
            [global::System.Runtime.InteropServices.DispIdAttribute(1)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            [param: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_R8)]
            set;
        }
        
        /// <summary>
        /// Exposed as a plain int rather than an enum; the TiltOrientation enum below numbers its
        /// members 0 to 3 in declaration order.
        /// </summary>
        int TiltOrientation {
            [global::System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
            [global::System.Runtime.InteropServices.DispIdAttribute(2)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// The dispatch ids jump from 2 to 5 and later to 100; they are fixed by the COM type, so
        /// they must not be renumbered to be consecutive.
        /// </summary>
        double OutputFrameRate {
            [global::System.Runtime.InteropServices.DispIdAttribute(5)]
            get;
            [global::System.Runtime.InteropServices.DispIdAttribute(5)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        double Pan {
            [global::System.Runtime.InteropServices.DispIdAttribute(6)]
            get;
            [global::System.Runtime.InteropServices.DispIdAttribute(6)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        double Tilt {
            [global::System.Runtime.InteropServices.DispIdAttribute(7)]
            get;
            [global::System.Runtime.InteropServices.DispIdAttribute(7)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        double FieldOfView {
            [global::System.Runtime.InteropServices.DispIdAttribute(8)]
            get;
            [global::System.Runtime.InteropServices.DispIdAttribute(8)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// A bool in a COM interface member is marshaled as VARIANT_BOOL by default.
        /// </summary>
        bool Bypass {
            [global::System.Runtime.InteropServices.DispIdAttribute(9)]
            get;
            [global::System.Runtime.InteropServices.DispIdAttribute(9)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        double EffectLevel {
            [global::System.Runtime.InteropServices.DispIdAttribute(10)]
            get;
            [global::System.Runtime.InteropServices.DispIdAttribute(10)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// Sets pan, tilt and field of view in one call, with isRelative passed alongside them.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(100)]
        void SetPTZPosition([global::System.Runtime.InteropServices.InAttribute()] double thePan, [global::System.Runtime.InteropServices.InAttribute()] double theTilt, [global::System.Runtime.InteropServices.InAttribute()] double theFieldOfView, [global::System.Runtime.InteropServices.InAttribute()] bool isRelative);
    }
    
    /// <summary>
    /// The scope GUID and type name here form the identity that type equivalence matches on.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute("A1337948-3929-46A0-AFC1-AC6D0289361D", "ValleRa.TiltOrientation")]
    public enum TiltOrientation {
        
        undef,
        
        wall,
        
        ceiling,
        
        desk,
    }
}

#pragma warning restore 1591
