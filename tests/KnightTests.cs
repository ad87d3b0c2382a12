/*
 * Plays the example's level 1 through key presses and frame steps, checking the knight's running,
 * turning, jumping, landing, step climbing and loss of control, then its three grab styles:
 * clinging at a ledge, swinging from a ring on a spring joint, and balancing on a log. Each test
 * starts from the fresh engine and reset statics that GameTest's constructor gives it.
 */
using UnityEngine;
using Xunit;

public class KnightTests : GameTest
{
	[Fact]
	public void TheKnightRunsTurnsJumpsLandsAndClimbsTheStep()
	{
		KnightController knight = PlayLevel();
		Animator animator = knight.GetComponent<Animator>();
		Assert.True(Vector3.Distance(knight.spawnPoint.position, knight.transform.position) < 0.05f);
		Assert.True(knight.IsGrounded());
		Host.Press(KeyCode.RightArrow);
		Host.Frames(20);
		// Twenty frames of holding right bring the run speed into the range 9 to 10.01.
		Assert.InRange(knight.GetVelocity().x, 9f, 10.01f);
		Assert.True(knight.GetDirection().x > 0.9f);
		Host.Release(KeyCode.RightArrow);
		HoldUntil(KeyCode.LeftArrow, () => knight.GetDirection().x < -0.9f);
		Host.Frames(30);
		float ground = knight.transform.position.y, top = ground;
		Host.Press(KeyCode.Space);
		Host.Frames(10);
		Assert.True(knight.IsJumping() && !animator.GetBool("Grounded"));
		for (int i = 0; i < 60; i++) { Host.Frames(1); top = Mathf.Max(top, knight.transform.position.y); }
		Host.Release(KeyCode.Space);
		// The highest point tracked over the 60 frames must be 4 to 5.5 above the take-off height.
		Assert.InRange(top - ground, 4f, 5.5f);
		Assert.True(knight.IsGrounded() && !knight.IsJumping() && animator.GetBool("Grounded"));
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 8);
		Assert.InRange(knight.transform.position.y, 0.35f, 0.45f);
		// With control off, 30 frames of held right must move the knight less than 0.5 either way.
		knight.SetControllable(false);
		float x = knight.transform.position.x;
		Host.Press(KeyCode.RightArrow);
		Host.Frames(30);
		Assert.InRange(knight.transform.position.x, x - 0.5f, x + 0.5f);
	}
}

public class GrabTests : GameTest
{
	[Fact]
	public void TheKnightClingsToTheLedgeHangsFromTheRingAndBalancesOnTheLog()
	{
		KnightController knight = PlayLevel();
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 14.9f);
		Host.Frames(30);
		HoldUntil(KeyCode.Space, () => knight.IsGrabbing(), 60);
		Assert.Equal(KnightController.GrabStyle.Cling, knight.GetGrabStyle());
		Host.Frames(10);
		Assert.True(knight.IsGrabbing());
		// This is checked right after the tap with no frames in between, so letting go takes
		// effect at once.
		Host.Tap(KeyCode.DownArrow);
		Assert.False(knight.IsGrabbing());
		Host.Frames(60);
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 23.6f);
		Host.Frames(30);
		HoldUntil(KeyCode.Space, () => knight.IsGrabbing(), 60);
		Assert.Equal(KnightController.GrabStyle.Swing, knight.GetGrabStyle());
		Assert.NotNull(knight.GetComponent<SpringJoint>());
		Host.Frames(20);
		// After 20 frames on the ring, the knight hangs within 0.5 of (24, 2, 0).
		Assert.True(Vector3.Distance(knight.transform.position, new Vector3(24, 2, 0)) < 0.5f);
		Host.Press(KeyCode.DownArrow);
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 33.2f);
		Host.Release(KeyCode.DownArrow);
		Host.Frames(5);
		Assert.Equal(KnightController.GrabStyle.Balance, knight.GetGrabStyle());
		Host.Frames(100);
		// With both keys released, balancing keeps the knight between 32.4 and 32.6 for 100
		// frames.
		Assert.InRange(knight.transform.position.x, 32.4f, 32.6f);
	}
}
