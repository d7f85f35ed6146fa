namespace X3_Script_Editor
{
    /// <summary>
    /// The games in release order (XData compares with &gt;=); the long names are the same values.
    /// </summary>
    public enum GameMode
    {
        X2,
        X3,
        X3TC,
        X3AP,
        X2_Threat = X2,
        X3_Reunion = X3,
        X3REUNION = X3,
        X4_Terran_Conflict = X3TC,
        X3_Albion_Prelude = X3AP
    }
}
