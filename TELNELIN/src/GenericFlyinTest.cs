/*
 * Lets the Q and E keys open and close a GenericFlyin and logs when each animation reports that it
 * has finished, with the callbacks registered once in Start.
 */
using UnityEngine;

public class GenericFlyinTest : MonoBehaviour
{
	[SerializeField]
	private GenericFlyin m_genericFlying = null;

	private void Start()
	{
		if( m_genericFlying != null )
		{
			m_genericFlying.RegisterForOnPlayOpenFinished( OnPlayOpenFinished );
			m_genericFlying.RegisterForOnPlayCloseFinished( OnPlayCloseFinished );
		}
		else
		{
			Debug.LogError( "GenericFlyinTest::Start - Generic Flyin is null!  Please assign a Generic Flyin!" );
		}
	}

	private void Update()
	{
		// Because of the else-if, only the open runs when both keys go down in the same frame.
		if( Input.GetKeyDown( KeyCode.Q ) )
		{
			m_genericFlying.PlayOpen();
		}
		else if( Input.GetKeyDown( KeyCode.E ) )
		{
			m_genericFlying.PlayClose();
		}
	}

	private void OnPlayOpenFinished()
	{
		Debug.Log( "GenericFlyinTest::OnPlayOpenFinished - Open has finished!" );
	}

	private void OnPlayCloseFinished()
	{
		Debug.Log( "GenericFlyinTest::OnPlayCloseFinished - Close has finished!" );
	}
}
