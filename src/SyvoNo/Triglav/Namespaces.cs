// The files name these namespaces in usings; nothing in them is used yet.
namespace Security
{
}

namespace RPGMapping
{
}
