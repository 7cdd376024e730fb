/*
 * Moves a CharacterController from the input axes: Vertical drives forward motion, Horizontal
 * turns the transform, and gravity builds up in the vertical velocity.
 */
using UnityEngine;

public class Basic_controller : MonoBehaviour {
	 
public float speed = 6.0f;
public float turnSpeed = 5.0f;
public float gravity = 20.0f;
public float runSpeed = 1.7f;
private Vector3 moveDirection = Vector3.zero;

private CharacterController controller;

void Start(){
	controller = GetComponent<CharacterController>();
}

void Update(){	

	if(controller.isGrounded)
	{
		// Set only while grounded, and the assignment also clears the built-up fall speed; while
		// airborne the last horizontal velocity is kept.
		moveDirection = transform.forward * Input.GetAxis("Vertical") * speed * runSpeed;
	}

	var turn = Input.GetAxis("Horizontal");
	transform.Rotate(0, turn * turnSpeed * Time.deltaTime, 0);
	controller.Move(moveDirection * Time.deltaTime);
    moveDirection.y -= gravity * Time.deltaTime;
	
}
}
