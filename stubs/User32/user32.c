/* Stands in for Windows' user32 (a part of the host): the three calls the program imports, each
   handed on to the host (UnityHost.User32.cs), which registers its answers through SetHost. */
#include <stdint.h>

typedef intptr_t (*find_window_fn)(const char *class_name, const char *window_name);
typedef int (*post_message_fn)(intptr_t window, unsigned int message, int wparam, int lparam);
typedef int (*set_rotation_fn)(int preference);

static find_window_fn find_window;
static post_message_fn post_message;
static set_rotation_fn set_rotation;

void SetHost(find_window_fn find, post_message_fn post, set_rotation_fn rotation)
{
    find_window = find;
    post_message = post;
    set_rotation = rotation;
}

intptr_t FindWindow(const char *class_name, const char *window_name)
{
    return find_window(class_name, window_name);
}

int PostMessage(intptr_t window, unsigned int message, int wparam, int lparam)
{
    return post_message(window, message, wparam, lparam);
}

int SetDisplayAutoRotationPreferences(int preference)
{
    return set_rotation(preference);
}
