using UnityEngine;

public class ThanksScreen : BasicScreen {
	
	void Start () {
	
	}

    /// <summary>
    /// Overridden so this screen never advances.
    /// </summary>
    public override void Continue(){
        //no continue please
    }
}
