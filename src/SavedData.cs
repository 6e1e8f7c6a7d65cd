/*
 * Holds the saved progress for 4 worlds of 11 levels each, as 44 LevelData entries addressed by
 * one flat level index. The constructor fills every slot with an empty entry. Each entry stores a
 * completed flag and three star flags, all starting false.
 */
using UnityEngine;

public class SavedData {
	
	const int WORLDS = 4;
	const int LEVELS_PER_WORLD = 11;
	
	// Private instance variables
	private LevelData[] m_vLevelsData;
	
	public SavedData() {
		m_vLevelsData = new LevelData[ WORLDS * LEVELS_PER_WORLD ];
		
		for( int i = 0; i < m_vLevelsData.Length; ++ i ) {
			m_vLevelsData[i] = new LevelData();	
		}
	}
	
	public LevelData GetLevelData( int _iLevel ) {
		// An index of 44 or above returns null, and SetLevelData ignores it.
		if( _iLevel < m_vLevelsData.Length ) {
			return m_vLevelsData[ _iLevel ];
		} else {
			return null;	
		}
	}
	
	public LevelData[] GetLevelsData() {
		// Returns the stored array itself, so changes made through it reach the saved entries.
		return m_vLevelsData;	
	}
	
	public void SetLevelData( LevelData _levelData, int _iLevel ) {
		if( _iLevel < m_vLevelsData.Length ) {
			// Stores the given reference as it is, so a null argument leaves that slot empty.
			m_vLevelsData[ _iLevel ] = _levelData;	
		}
	}
	
	public int GetTotalLevelsSaved() {
		return m_vLevelsData.Length;	
	}
	
	public int GetLevelsPerWorld() {
		return LEVELS_PER_WORLD;	
	}
	
	// LevelData subclass
	public class LevelData { 
		public LevelData() {
		}
		
		// Private instance variables
		private bool m_bCompleted;
		public bool Completed {
			get {
				return m_bCompleted;
			} 
			set {
				m_bCompleted = value;	
			}
		}
	
		private bool m_bCoinsStar;
		public bool CoinsStar {
			get {
				return m_bCoinsStar;
			} 
			set {
				m_bCoinsStar = value;	
			}
		}
		
		private bool m_bPupsStar;
		public bool PupsStar {
			get {
				return m_bPupsStar;
			} 
			set {
				m_bPupsStar = value;	
			}
		}
		
		private bool m_bTimeStar;
		public bool TimeStar {
			get {
				return m_bTimeStar;
			} 
			set {
				m_bTimeStar = value;	
			}
		}
	}
}
