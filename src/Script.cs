/*
 * Reads the horizontal and vertical axes each frame and passes them to the animator; each physics
 * step moves along local z by the vertical input and turns about y by the horizontal input.
 */
using UnityEngine;

public class Script : MonoBehaviour
{
    public float speed = 10.0f;
    public float rotspeed = 10.0f;
    private float hori, verti;
    private Animator anim;
    private Transform trans;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        trans = GetComponent<Transform>();
    }

    // Update is called once per frame
    void Update()
    {
        hori = Input.GetAxis("Horizontal");
        verti = Input.GetAxis("Vertical");
        anim.SetFloat("Hori", hori);
        anim.SetFloat("Verti", verti);
    }
    void FixedUpdate()
    {
        trans.Translate(0, 0, verti * speed * Time.deltaTime);
        trans.Rotate(0, hori * rotspeed * Time.deltaTime, 0);
    }
}
