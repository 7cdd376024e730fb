// Ships the player may own: the same numbers as the matching eShip values (460..612).
public enum ePlayerShip
{
	/// <summary>
	/// Each member takes its number from the eShip member of the same name, so casting between the
	/// two enums keeps the value and maps a player ship to that same ship.
	/// </summary>
	P_interceptor_A = eShip.P_interceptor_A,
	P_interceptor_B = eShip.P_interceptor_B,
	P_interceptor_C = eShip.P_interceptor_C,
	P_fighter_A = eShip.P_fighter_A,
	P_fighter_B = eShip.P_fighter_B,
	P_fighter_C = eShip.P_fighter_C,
	P_fighter_D = eShip.P_fighter_D,
	P_fighter_E = eShip.P_fighter_E,
	P_space_fighter_A = eShip.P_space_fighter_A,
	P_space_fighter_B = eShip.P_space_fighter_B,
	P_bomber_A = eShip.P_bomber_A,
	P_bomber_B = eShip.P_bomber_B,
	P_bomber_C = eShip.P_bomber_C,
	P_gunboat_A = eShip.P_gunboat_A,
	P_gunboat_B = eShip.P_gunboat_B,
	P_gunboat_C = eShip.P_gunboat_C,
	P_transporter_A = eShip.P_transporter_A,
	P_transporter_B = eShip.P_transporter_B,
	P_transporter_C = eShip.P_transporter_C,
	P_space_transporter_A = eShip.P_space_transporter_A
}
