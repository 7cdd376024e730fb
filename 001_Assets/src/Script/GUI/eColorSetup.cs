// Paint slots: colours 0..3 (PlaneColorSetup.colors), then decals (PaintDecalList uses id - 4).
public enum eColorSetup
{
	eColor1,
	eColor2,
	eColor3,
	eColor4,
	eDecal1,
	eDecal2,
	eDecal3,
	eDecal4
}
