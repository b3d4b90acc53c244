/*
 * Holds an int as the value plus a per-instance offset from the tick count, and converts it to a
 * storable form with one fixed static offset.
 */
using UnityEngine;
using System;

public class CryptedInt  {

	public CryptedInt() {
		Init ();
		Set (0);
	}

	public CryptedInt(int i) {
		Init ();
		Set (i);
	}

	int iCrypter;
	int iValue;

	static int iStoreCrypter = 918273;

	public int Save() {
		// The stored form is value plus 918273, so 5 becomes 918278; Load subtracts it again and
		// picks a fresh offset.
		int iCryptedValueToStore = iStoreCrypter + (iValue - iCrypter);
		return iCryptedValueToStore;
	}

	public void Load(int iStoredValue) {
		Init();
		Set( iStoredValue - iStoreCrypter );
	}
	void Init() {		
		// The offset lies between -99999 and 99999 because TickCount can be negative; arithmetic
		// wraps unchecked, so Get still returns what Set received.
		iCrypter = System.Environment.TickCount  % 100000;
	}
	public void Set(int i) {		
		iValue = iCrypter + i;
	}

	public int Get() {
		return iValue - iCrypter;
	}

	public void Clamp(int iMin, int iMax) {
		if ( Get() < iMin ) {
			Set( iMin );
		}
		if ( Get() > iMax ) {
			Set( iMax );
		}
	}
	public static CryptedInt operator +(CryptedInt i1, CryptedInt i2) {
		var sum = new CryptedInt();
		sum.Set ((i1.Get () + i2.Get ()));
		return sum;
	}

	public static CryptedInt operator -(CryptedInt i1, CryptedInt i2) {
		var sum = new CryptedInt();
		sum.Set ((i1.Get () - i2.Get ()));
		return sum;
	}
	public static CryptedInt operator +(CryptedInt i1, int i2) {
		var sum = new CryptedInt();
		sum.Set ((i1.Get () + i2));
		return sum;
	}

	public static CryptedInt operator -(CryptedInt i1, int i2) {
		var sum = new CryptedInt();
		sum.Set ((i1.Get () - i2));
		return sum;
	}

}
