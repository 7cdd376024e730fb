// Types below b17 are small craft that carry a smoke slot (PlaneBody.Awake).
public enum eShipType
{
	interceptor,
	fighter,
	spaceFighter,
	bomber,
	gunboat,
	b17,
	transporter,
	spaceTransporter,
	station
}
