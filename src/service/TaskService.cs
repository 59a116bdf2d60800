/*
 * Declares TaskService, a class with no members.
 */
using System.Windows.Forms;
using DoNotSpy10.global;
using DoNotSpy10.model;

namespace DoNotSpy10.service
{
	class TaskService
	{
	}
}
