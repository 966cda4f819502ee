/*
 * Base room: stores the game and records the current room as previousRoom; its hooks do nothing.
 */
using UnityEngine;

public class Room {
	protected Game game;
	
	public Room(Game game) {
		this.game = game;
		this.game.previousRoom = this.game.currentRoom;
	}
	
	virtual public void Update() {

    }
    
    virtual public void Pause(bool paused) {
        
    }
    
	virtual public void Destroy() {
		
	}
}
