// The forms name their base class QuarevelForm from every namespace of Quarevel.Forms.
global using Quarevel.Forms.Base;
